/*
 * Serializable result carrying a token string and a success flag.
 */
using System;

[Serializable]
public class TokenModel
{
    public String token;
    public bool success;
}
