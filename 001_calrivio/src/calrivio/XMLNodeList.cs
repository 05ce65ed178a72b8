/*
 * Stack over an ArrayList of XMLNode items: Push appends and returns the new count; Pop returns
 * the last item, or null when empty, and removes it through Remove.
 */
using System.Collections.Generic;

namespace calrivio
{
    public class XMLNodeList : System.Collections.ArrayList
    {
        public XMLNode Pop()
        {
            XMLNode kItem = null;
            if( Count >= 1 )
            {
                kItem = (XMLNode)this[Count-1];
                this.Remove(kItem);
            }

            return kItem;
        }

        public int Push(XMLNode item)
        {
            this.Add(item);
            return Count;
        }
    }
}
