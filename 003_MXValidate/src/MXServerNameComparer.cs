/// <summary>
/// Orders MX servers by host name, ignoring case, using the shared resolver culture; null sorts
/// before any server.
/// </summary>
internal class MXServerNameComparer : System.Collections.IComparer
{
    public static MXServerNameComparer GetInstance()
    {
        return instance;
    }

    
    public MXServerNameComparer()
    {
    }

    
    int System.Collections.IComparer.Compare(object a, object b)
    {
        return this.Compare((jallaTia.Net.Mail.MXValidate.MXServer) a, (jallaTia.Net.Mail.MXValidate.MXServer) b);
    }


    
    public int Compare(jallaTia.Net.Mail.MXValidate.MXServer a, jallaTia.Net.Mail.MXValidate.MXServer b)
    {
        // Two nulls compare equal and a null precedes a non-null, so a sort never dereferences a
        // missing entry.
        if (a == null)
        {
            if (b == null)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        if (b == null)
        {
            return 1;
        }
        return string.Compare(a.DomainName, b.DomainName, true, EndPointResolver.Culture);
    }

    private static MXServerNameComparer instance = new MXServerNameComparer();
}
