/// <summary>
/// Serializable record that places one decoration asset on a map. idmap ties it to a map, x/y/z
/// give its position, the rot and scale fields give its orientation and size, and isonwaterenum
/// holds a yes/no value. The constructor copies each argument into the matching lowercase field.
/// </summary>
[System.Serializable]
public class ModelDecoration
{
    public enum IsOnWaterEnum {yes,no};
  
    public int id;
    public int idmap;
    public float x;
    public float y;
    public float z;
    public float rotx;
    public float roty;
    public float rotz;
    public float scalex;
    public float scaley;
    public float scalez;
    public string assetbundlename;
    public string asset;
    public IsOnWaterEnum isonwaterenum;
    public ModelDecoration(int id, int idMap, float x, float y, float z, float rotX, float rotY, float rotZ, float scaleX, float scaleY, float scaleZ, string assetbundlename, string asset, IsOnWaterEnum isOnWaterEnum)
    {
        this.id = id;
        this.idmap = idMap;
        this.x = x;
        this.y = y;
        this.z = z;
        this.rotx = rotX;
        this.roty = rotY;
        this.rotz = rotZ;
        this.scalex = scaleX;
        this.scaley = scaleY;
        this.scalez = scaleZ;
        this.assetbundlename = assetbundlename;
        this.asset = asset;
        this.isonwaterenum = isOnWaterEnum;
    }
   
}
