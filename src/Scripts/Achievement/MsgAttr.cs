/// <summary>
/// A string record of a message's id, text, trigger code and value. ToString omits real_id.
/// </summary>
public class MsgAttr
{
    public string id;
    public string message;
    public string trigger_code;
    public string value;
    public string real_id;
    
    public MsgAttr ()
    {
    }
    public override string ToString ()
    {
        return "id:"+id+" message:"+message+" trigger_code:"+trigger_code+" value:"+value;
    }
}
