/*
 * Serializable player data: pseudo, land and hero ids, and appearance values. These are sex, hair,
 * beard and head type numbers, plus string colours for skin, hair, eyes, sclera, lips, scars and
 * three each of cloth, leather and metal.
 */
using System;
using UnityEngine;

[Serializable]
public class ModelPlayerAPIPOST
{
    public string pseudo;
    public int idland;
    public int idhero;
    public int sexe;
    public int hairtype;
    public int beardtype;
    public int headtype;
    public String skincolorhexa;
    public String haircolorhexa;
    public String eyescolorhexa;
    public String scleracolorhexa;
    public String lipscolorhexa;
    public String scarscolorhexa;
    public String cloth1colorhexa;
    public String cloth2colorhexa;
    public String cloth3colorhexa;
    public String leather1colorhexa;
    public String leather2colorhexa;
    public String leather3colorhexa;
    public String metal1colorhexa;
    public String metal2colorhexa;
    public String metal3colorhexa;
}
