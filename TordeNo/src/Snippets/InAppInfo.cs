/*
 * Holds one in-app product's display name, identifier and formatted price, plus an untyped product
 * object.
 */
namespace Snippets
{
    using System.Diagnostics;

    [DebuggerDisplay("{name} {productID} {formattedPrice}")]
    public class InAppInfo
    {
        public string formattedPrice;
        public string productID;
        public string name;

        public object product;
    }
}
