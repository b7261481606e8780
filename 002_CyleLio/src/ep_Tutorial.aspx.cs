/*
 * Code-behind for an ASP.NET page with a Telerik panel bar and an HTML element named tutframe.
 * Page_Load runs on every request and only decides whether the bar's first three items are
 * visible, based on session entries. RadPanelBar1_ItemClick takes the clicked item's Value and
 * maps it to an index from 0 to 19 through a static dictionary that is built on the first click. A
 * switch on that index then adds one attribute name/value pair to tutframe. Every session key,
 * lookup string and attribute text comes from an ih call with a numeric argument rather than from
 * a literal.
 */
namespace CyleLio
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;

namespace uc
{
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using Telerik.Security;
    using Telerik.Web.UI ;
    
    
    public partial class ep_Tutorial : Page
    {
        /// <summary>
        /// Protected fields that ASP.NET binds by ID to the controls declared in the page markup;
        /// renaming one without renaming the control breaks the binding.
        /// </summary>
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected RadScriptManager RadScriptManager1;
        protected RadPanelBar RadPanelBar1;
        /// <summary>
        /// The element whose Attributes collection RadPanelBar1_ItemClick writes to, one pair per
        /// handled click.
        /// </summary>
        protected HtmlGenericControl tutframe;

        /// <summary>
        /// Static, so one map is shared by every instance of this page and every request once it
        /// has been built; it stays null until the first click that carries a non-null item value.
        /// </summary>
        private static Dictionary<string, int> tutorialIndexes;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] protected void Page_Load(object sender, System.EventArgs e)
        {
            bool flag2;
            if (this.Session[Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75174)] == null)
            {
                flag2 = false;
            }
            else
            {
                flag2 = string.Equals(this.Session[Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75186)].ToString(), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75198));
            }

            // The early return skips both the hiding and the re-showing below, so the markup
            // defaults stand.
            if (flag2)
            {
                return;
            }

            // Indexes 0 to 2 are addressed directly, so this assumes the panel bar holds at least
            // three items.
            this.RadPanelBar1.Items[0].Visible = false;
            this.RadPanelBar1.Items[1].Visible = false;
            this.RadPanelBar1.Items[2].Visible = false;

            // If this session entry exists, the items hidden just above stay hidden for this
            // response.
            if (this.Session[Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75212)] != null)
            {
                return;
            }

            // Reached only when that entry is absent, which undoes the hiding above; the net
            // result is that the items are shown.
            this.RadPanelBar1.Items[0].Visible = true;
            this.RadPanelBar1.Items[1].Visible = true;
            this.RadPanelBar1.Items[2].Visible = true;
        }
        
        /// <summary>
        /// Raised by the panel bar when an item is clicked. The item's Value selects at most one
        /// attribute to add to tutframe, and any value the map does not know leaves the page
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] protected void RadPanelBar1_ItemClick(object sender, Telerik.Web.UI.RadPanelBarEventArgs e)
        {
            string text2 = e.Item.Value;
            // A null Value returns before the map is built, so such clicks never trigger the lazy
            // initialisation.
            if (text2 == null)
            {
                return;
            }

            // The map is filled completely in a local variable and only then published to the
            // static field, so any reader that sees a non-null field sees all twenty entries.
            if (tutorialIndexes == null)
            {
                // The capacity of 20 matches the twenty entries added below. Add throws
                // ArgumentException if two lookup strings are equal, and the throw would leave the
                // field null.
                Dictionary<string, int> indexes = new Dictionary<string, int>(20);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75224), 0);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75238), 1);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75252), 2);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75284), 3);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75302), 4);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75316), 5);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75342), 6);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75368), 7);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75400), 8);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75430), 9);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75468), 10);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75494), 11);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75516), 12);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75542), 13);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75568), 14);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75592), 15);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75616), 16);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75640), 17);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75672), 18);
                indexes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75704), 19);
                tutorialIndexes = indexes;
            }

            int num;
            // TryGetValue uses ordinal, case-sensitive matching, because the dictionary has no
            // comparer. An item value outside the twenty keys returns without touching tutframe.
            if (!tutorialIndexes.TryGetValue(text2, out num))
            {
                return;
            }

            // Each index from 0 to 19 has its own case, and each case adds exactly one attribute.
            // For example, a value mapped to 3 adds the pair given by ih(75946) and ih(75956).
            switch (num)
            {
                case 0:
                    // The attribute is added to the server-side collection, so it appears in the
                    // HTML rendered for this postback.
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75736), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75746));
                    break;
                case 1:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75818), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75828));
                    break;
                case 2:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75900), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75910));
                    break;
                case 3:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75946), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75956));
                    break;
                case 4:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(75998), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76008));
                    break;
                case 5:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76076), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76086));
                    break;
                case 6:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76168), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76178));
                    break;
                case 7:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76258), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76268));
                    break;
                case 8:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76354), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76364));
                    break;
                case 9:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76448), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76458));
                    break;
                case 10:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76554), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76564));
                    break;
                case 11:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76644), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76654));
                    break;
                case 12:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76738), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76748));
                    break;
                case 13:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76836), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76846));
                    break;
                case 14:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76934), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(76944));
                    break;
                case 15:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77032), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77042));
                    break;
                case 16:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77126), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77136));
                    break;
                case 17:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77216), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77226));
                    break;
                case 18:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77314), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77324));
                    break;
                case 19:
                    this.tutframe.Attributes.Add(Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77412), Mv0S3d81ZFfHkwFl38.KJOHMrAxObcFr0jHlB.ih(77422));
                    break;
            }
        }

        /// <summary>
        /// Passes the new page instance to ho as the only step before the page lifecycle begins.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public ep_Tutorial()
        {
            ho(this);
        }

        /// <summary>
        /// The wrappers below take object arguments and cast them to the expected type. A wrong
        /// argument type throws InvalidCastException instead of failing at compile time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetSession(object e)
        {
            return ((System.Web.UI.Page)(e)).Session;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetSessionItem(object e, object i)
        {
            // Indexes the session by string key; the string cast passes null through, and a
            // non-string key throws.
            return ((System.Web.SessionState.HttpSessionState)(e))[(string)(i)];
        }

        /// <summary>
        /// Uses the string inequality operator, which compares by value, so two distinct string
        /// objects with the same characters count as equal here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool StringsDiffer(object e, object i)
        {
            return (string)(e) != (string)(i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetPanelItems(object e)
        {
            return ((Telerik.Web.UI.RadPanelBar)(e)).Items;
        }

        /// <summary>
        /// Returns the item at position i; valid positions run from 0 to the collection's count
        /// minus one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetPanelItem(object e, int i)
        {
            return ((Telerik.Web.UI.RadPanelItemCollection)(e))[i];
        }

        /// <summary>
        /// Setting Visible to false on a control also stops its children from rendering.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void SetVisible(object e, bool i)
        {
            ((System.Web.UI.Control)(e)).Visible = i;
        }

        /// <summary>
        /// These two return constants and read no state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool AlwaysTrue()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// Returns the panel item the event was raised for; GetItemValue then reads that item's
        /// Value as an object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetEventItem(object e)
        {
            return ((Telerik.Web.UI.RadPanelBarEventArgs)(e)).Item;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetItemValue(object e)
        {
            return ((Telerik.Web.UI.ControlItem)(e)).Value;
        }

        /// <summary>
        /// Returns the attribute collection that is rendered onto the control's HTML tag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static object GetAttributes(object e)
        {
            return ((System.Web.UI.HtmlControls.HtmlControl)(e)).Attributes;
        }

        /// <summary>
        /// Casts both arguments to string and adds them as an attribute name and value, which is
        /// the same call each switch case makes directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void AddAttribute(object e, object i, object o)
        {
            ((System.Web.UI.AttributeCollection)(e)).Add((string)(i), (string)(o));
        }
    }
}
}
