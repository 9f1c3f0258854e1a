using System.Collections.Generic;
using System.Linq;

namespace LicensingDashboard.Models.Sentinel.USB
{
    /// <summary>
    /// This class is the top level of the Sentinel USB tree of classes. It inherits from
    /// the List type and the elements within it will be USBkeys.
    /// </summary>
    public class USBKeyList : List<USBKey>
    {
        /// <summary>
        /// This is the normal way to copy this value class. It creates a deep clone (like
        /// the copy-construtor of a C++ value class).
        /// </summary>
        /// <returns></returns>
        public USBKeyList Clone()
        {
            // Each key is cloned with its products, so later filtering of the clone leaves this
            // list untouched.
            var cloneList = new USBKeyList();
            foreach (var usbKey in this)
                cloneList.Add(usbKey.CloneAll());
            return cloneList;
        }

        /// <summary>
        /// Filters the USB key list by 'keytype', keeping only those keys that represent 'requiredProtType'.
        /// </summary>
        /// <param name="requiredProtType">Type of the required protect.</param>
        public void FilterKeys(ClientProgramKeyLib.PKEY_Wrapper.PROT_TYPE requiredProtType)
        {
            // The matches are copied into a separate list first, because removing from this list
            // while the query is still enumerating it would throw.
            var removeTheseKeys =
                (from usbkey in this
                    where usbkey.KeyType != requiredProtType
                    select usbkey).ToList();

            foreach (var rk in removeTheseKeys)
                this.Remove(rk);
        }

        /// <summary>
        /// Filters the USB key list by the 'product protect status'
        /// keeping only those keys whose "Products" have this status
        /// </summary>
        /// <param name="requiredProductState">State of the required product.</param>
        public void FilterProducts(ClientProgramKeyLib.PKEY_Wrapper.PROT_STS requiredProductState)
        {
            // Keys are never removed here, even when all of their products are; a key can end up
            // with an empty product list.
            foreach (var usbKey in this)
            {
                // The list is materialized before removal, since removing from USBProducts while
                // it is being enumerated would throw.
                var removeTheseProducts =
                    (from usbProd in usbKey.USBProducts
                        where usbProd.ProtectStatus != requiredProductState
                        select usbProd).ToList();
                foreach (var rc in removeTheseProducts)
                    usbKey.USBProducts.Remove(rc);
            }
        }

        public bool IsEmpty
        {
            get { return this.Count == 0; }
        }
    }
}
