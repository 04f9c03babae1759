/*
 * Serializable data holder that reports a success flag and a result string.
 */
using System;

[Serializable]
public class ErrorModel
{
    public bool success;
    public string result;

    
    public ErrorModel()
    {

    }

 



}
