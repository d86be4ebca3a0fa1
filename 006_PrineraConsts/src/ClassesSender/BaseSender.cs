namespace PrineraConsts.ClassesSender;

/// <summary>
/// Base for outgoing packets. WriteParam returns null here, so derived senders supply the packet
/// bytes.
/// </summary>
public class BaseSender
{
    public bool needWriteParam = true;
    public virtual byte[] WriteParam() => null;
}
