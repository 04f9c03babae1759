/*
 * Serializable text entry holding an identifier, a type, and value_fr and value_en strings.
 */
using System;

[Serializable]
public class ModelLanguage
{
    public enum TypeManual {ui_setting, ui_battle, ui_spell};

    public int id;
    public string type;
    public string identifier;
    public string value_fr;
    public string value_en;

    public ModelLanguage()
    {

    }
    
}
