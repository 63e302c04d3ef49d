/*
 * Scans a ListBox for items whose text contains a search string and returns each match with the
 * search string's length cut from the front and three characters cut from the end. One overload
 * stops at the first match; the two list overloads collect every match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RespondDll
{
    public class RespondClass
    {
        public static bool FindComboboxItems(string findstring, ListBox listBox, out string portname)
        {

            for (int i = 0; i < listBox.Items.Count; i++)
            {
                if (listBox.Items[i].ToString().Contains(findstring))
                {
                    // The cut assumes the match is a prefix: "ABCport1xyz" with "ABC" gives
                    // Substring(3, 11-3-3) = "port1". An item shorter than the search string plus
                    // three characters throws ArgumentOutOfRangeException.
                    portname = listBox.Items[i].ToString().Substring(findstring.Length, listBox.Items[i].ToString().Length - findstring.Length - 3);
                    return true;
                }
            }
            portname = "";
            return false;
        }

        public static bool AllFindComboboxItems(string findstring, ListBox listBox, out List<string> portnames)
        {
            portnames = new List<string>();
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                if (listBox.Items[i].ToString().Contains(findstring))
                {
                    portnames.Add(listBox.Items[i].ToString().Substring(findstring.Length, listBox.Items[i].ToString().Length - findstring.Length - 3));
                }
            }
            // Returns false for an empty ListBox or no matches, with an empty list.
            return portnames.Count > 0;
        }

        public static bool FindComboboxItems(string findstring, System.Windows.Forms.ListBox listBox, out List<string> portnames)
        {
            portnames = new List<string>();
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                string cbitem = listBox.Items[i].ToString();
                if (cbitem.Contains(findstring))
                {
                    portnames.Add(cbitem.Substring(findstring.Length, cbitem.Length - findstring.Length - 3));
                }
            }
            return portnames.Count > 0;
        }
    }
}
