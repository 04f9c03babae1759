/*
 * Two serializable appearance records, each with a type plus male and female asset strings. The
 * load form also carries an id and an error, while the other form is filled through its
 * constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class APIStuffAppearanceLoadModel
{
    public int id;
    public int type;
    public String assetmale;
    public String assetfemale;
    public ErrorModel error;
}

[Serializable]
public class APIStuffAppearanceModel
{
    #region Attributes

    public int type;
    public String assetmale;
    public String assetfemale;

    #endregion

    #region Constructors

    public APIStuffAppearanceModel(int type, string assetmale, string assetfemale)
    {
        this.type = type;
        this.assetmale = assetmale;
        this.assetfemale = assetfemale;
    }

    #endregion
}
