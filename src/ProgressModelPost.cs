/*
 * Adds username, token and secret fields to the progress data.
 */
using System;

[Serializable]
public class ProgressModelPost : ProgressModel
{
    public String username;
    public String token;
    public String secret;

}
