/*
 * Serializable username and password pair; the parameterless constructor leaves both fields null.
 */
using System;

[Serializable]
public class AuthModel
{
    public String username;
    public String password;
    public AuthModel(String username, String password)
    {
        this.username = username;
        this.password = password;
    }
    public AuthModel()
    {
    }
}
