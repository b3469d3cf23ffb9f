/*
 * Orders MXServer objects by DomainName, ignoring case under EndPointResolver.Culture, with null
 * servers sorting first. MXServerCollection.Sort uses the shared instance from GetInstance, and
 * the IComparer entry casts both arguments before calling the typed Compare.
 */
using System.Collections;
using jallaTia.Net.Mail.MXValidate;

internal class MXServerNameComparer : IComparer
{
    public static MXServerNameComparer GetInstance()
    {
        return instance;
    }

    
    public MXServerNameComparer()
    {
    }

    
    int IComparer.Compare(object a, object b)
    {
        // Arguments that are not MXServer cause an InvalidCastException.
        return this.Compare((MXServer) a, (MXServer) b);
    }


    
    public int Compare(MXServer a, MXServer b)
    {
        // A null pair is equal, and a null on either side sorts before the non-null one.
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
