/*
 * Declares a public class whose only member is an empty parameterless constructor.
 */
using System.Runtime.InteropServices;

namespace GALMENIX
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class ClsAPIV4
    {
        public ClsAPIV4()
        {
           
        }
    }
}
