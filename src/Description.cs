/*
 * Lets enum members carry display text through a Description attribute; ToDescription returns that
 * text or falls back to the member's name.
 */
using System;
using System.Reflection;

namespace Common {
    public class Description : Attribute
    {
        public string Text;
        public Description(string t) { this.Text = t; }
    }
    public static class GetDescription {
        public static string ToDescription(this Enum en) {
            MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());

            if(memInfo != null && memInfo.Length > 0) {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(Description), false);

                if(attrs != null && attrs.Length > 0)
                    return ((Description) attrs[0]).Text;
            }

            // Reached for members without the attribute and for values with no named member, such
            // as combined flags.
            return en.ToString();
        }
    }
}
