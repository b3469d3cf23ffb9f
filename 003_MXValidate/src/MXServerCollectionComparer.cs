/*
 * Orders MXServerCollection objects by their Domain text, ignoring case under
 * EndPointResolver.Culture, with a null collection sorting before any non-null one. A single
 * shared instance is handed out by GetInstance, and the non-generic IComparer entry casts both
 * arguments before delegating to the typed Compare.
 */
using System.Collections;
using jallaTia.Net.Mail.MXValidate;

internal class MXServerCollectionComparer : IComparer
{
    public static MXServerCollectionComparer GetInstance()
    {
        return instance;
    }

    
    public MXServerCollectionComparer()
    {
    }

    
    int IComparer.Compare(object a, object b)
    {
        // Both casts throw InvalidCastException if either argument is not an MXServerCollection.
        return this.Compare((MXServerCollection) a, (MXServerCollection) b);
    }


    
    public int Compare(MXServerCollection a, MXServerCollection b)
    {
        // Two nulls compare equal, a null a ranks below any b, and a null b ranks below any a.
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
        // Passing true makes the comparison case-insensitive, so "MX.Example.com" and
        // "mx.example.com" compare as 0.
        return string.Compare(a.Domain, b.Domain, true, EndPointResolver.Culture);
    }

    private static MXServerCollectionComparer instance = new MXServerCollectionComparer();
}
