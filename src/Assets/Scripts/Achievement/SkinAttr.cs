/// <summary>
/// A plain string record for a skin's id, name, price and type. ToString prints every field except
/// real_id.
/// </summary>
public class SkinAttr
{
    public string id;
    public string name;
    public string price;
    public string type;
    public string real_id;
    
    public SkinAttr ()
    {
    }
    public override string ToString ()
    {
        return "id:" + id + " name: " + name + " price:" + price + " type:" + type;
    }
}
