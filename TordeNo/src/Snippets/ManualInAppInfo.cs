/*
 * Pairs a product identifier with its description for debugger display.
 */
namespace Snippets
{
    using System.Diagnostics;

    [DebuggerDisplay("{productID} {description}")]
    public class ManualInAppInfo
    {
        public string productID;
        public string description;
    }
}
