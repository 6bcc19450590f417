/*
 * Adds the pseudo-keys "Top" and "Bottom", which resolve to the first and last child in list
 * order; with no children, or for any other key, lookup falls through to the normal name search.
 */
using System.Linq;

namespace Core.Data
{

	public class ListObject : Object
	{
        public override Object GetObject(string key)
        {
            if (GetObjectKeys().Length > 0)
            {
                if (key == "Top")
                {
                    return base.GetObject(GetObjectKeys().First());
                }
                else if (key == "Bottom")
                {
                    return base.GetObject(GetObjectKeys().Last());
                }
            }

            return base.GetObject(key);
        }
    }
}
