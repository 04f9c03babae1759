/*
 * Property attribute that carries one type for an inspector drawer to read.
 */
using UnityEngine;
using System;

public class BitMaskAttribute : PropertyAttribute
{
    public System.Type propType;

    public BitMaskAttribute(System.Type aType)
    {
        propType = aType;
    }
}
