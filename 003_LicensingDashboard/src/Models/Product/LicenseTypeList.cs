using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.ViewModels.InstalledProducts;
using ZalriVan.RegistryStore;
using SLSLib;

namespace LicensingDashboard.Models.Product
{
    /// <summary>
    /// This class is needed because a Registry product can have zero
    /// or more entries in the registry, plus a product can have a 
    /// a key (i.e. a dynamic licensing type that is not in the registry).
    /// In order to keep the code clean, I've created an object that 
    /// contains 'RegLTsAndDynKeys' combines all of the possible 
    /// license types in one object.
    /// </summary>
    public class LicenseTypeList
    {
        public List<LicenseTypeViewModel> RegLTsAndDynKeys { get; }
        public List<eLicenseTypeReg> RawRegLTs { get; }
        public bool IsSingleLicenseTypeOnly { get; }

        /// <summary>
        /// In the multi-type branch, NOT_USING_REGISTRY_LICENSE_TYPE entries are filtered out. In
        /// the single-type branch, subscription-only products are forced to SINGLE_SEAT, and a
        /// product without a registry type leaves both lists empty while still flagged as
        /// single-type.
        /// </summary>
        public LicenseTypeList(IWindowManager wdwMgr, IEventAggregator evtAgg,  RegistryProduct rp, bool areMultpleLicenseTypesSupported, bool isSubscriptionOnly) 
            : this(wdwMgr, evtAgg)
        {
            if (areMultpleLicenseTypesSupported)
            {
                RawRegLTs.AddRange(
                    rp.LicenseTypeList.Where(x => x != eLicenseTypeReg.None));

                // registry lic types
                RegLTsAndDynKeys.AddRange(
                    rp.LicenseTypeList
                        .Where(x => x != eLicenseTypeReg.None)
                        .Select(x => new LicenseTypeViewModel(_wdwMgr, _evtAgg, x, true)));

                // if we get a USB key in the future, we'll put it at the beginning of the list
                putKeyFirst();
            }
            else
            {
                IsSingleLicenseTypeOnly = true;
                eLicenseTypeReg ltReg;
                if (isSubscriptionOnly)
                {
                    ltReg = eLicenseTypeReg.Subscription;
                }
                else
                {
                    if (eLicenseTypeReg.None == rp.LicenseType)
                        return;
                    ltReg = rp.LicenseType;
                }

                RawRegLTs.Add(ltReg);
                RegLTsAndDynKeys.Add(new LicenseTypeViewModel(_wdwMgr, _evtAgg, ltReg, true));
            }
        }

        /// <summary>Initializes a new instance of the <see cref="LicenseTypeList"/> class.</summary>
        /// <param name="wdwMgr">The WDW MGR.</param>
        /// <param name="evtAgg">The event aggregator.</param>
        /// <param name="configuredLicTypes">The configured lic types.</param>
        /// <param name="isSingleLicType">if set to <c>true</c> [is single lic type].</param>
        /// <param name="isSubscriptionOnly">if set to <c>true</c> [is subscription only].</param>
        public LicenseTypeList(IWindowManager wdwMgr, IEventAggregator evtAgg, List<eLicenseTypeReg> configuredLicTypes, bool isSingleLicType, bool isSubscriptionOnly) 
            : this(wdwMgr, evtAgg)
        {
            // for CAM/AMS where we getnmultiple lic types
            if (!isSingleLicType)
            {
                RawRegLTs.AddRange(configuredLicTypes.Where(x => x != eLicenseTypeReg.None));

                // registry lic types
                RegLTsAndDynKeys.AddRange(
                    configuredLicTypes
                        .Where(x => x != eLicenseTypeReg.None)
                        .Select(x => new LicenseTypeViewModel(_wdwMgr, _evtAgg, x, true)));

                // if we get a USB key in the future, we'll put it at the beginning of the list
                putKeyFirst();
            }
            else
            {
                IsSingleLicenseTypeOnly = true;
                eLicenseTypeReg ltReg;
                if (isSubscriptionOnly)
                {
                    ltReg = eLicenseTypeReg.Subscription;
                }
                else
                {
                    // Needs at least one entry when isSingleLicType is true and the product is not
                    // subscription-only, or indexing throws.
                    ltReg = configuredLicTypes[0];
                    if (eLicenseTypeReg.None == ltReg)
                        return;
                }

                RawRegLTs.Add(ltReg);
                RegLTsAndDynKeys.Add(new LicenseTypeViewModel(_wdwMgr, _evtAgg, ltReg, true));
            }
        }

        /// <summary>
        /// Both public constructors chain here so the lists and services are set before either one
        /// fills the lists.
        /// </summary>
        private LicenseTypeList(IWindowManager wdwMgr, IEventAggregator evtAgg)
        {
            _evtAgg = evtAgg;
            _wdwMgr = wdwMgr;
            RawRegLTs = new List<eLicenseTypeReg>();
            RegLTsAndDynKeys = new List<LicenseTypeViewModel>();
        }


        /// <summary>
        /// Keeps the single LOCKED_DYN_LIC entry at index 0; SetDynKeyLT relies on it being there
        /// when it is present.
        /// </summary>
        private void putKeyFirst()
        {
            var keyItem =
                RegLTsAndDynKeys.FirstOrDefault(
                    x => x.LicType == eLicenseTypeReg.Key);

            if (keyItem == null)
                return;

            if (RegLTsAndDynKeys.IndexOf(keyItem) == 0)
                return;

            RegLTsAndDynKeys.Remove(keyItem);
            RegLTsAndDynKeys.Insert(0, keyItem);
        }

        /// <summary>
        /// Gets the in use value (licensing type) for this product.
        /// </summary>
        /// <returns>The eLicenseTypeReg identifier that represents the current licensing type.</returns>
        public eLicenseTypeReg GetLicenseTypeInUse()
        {
            var inuseItem =
                RegLTsAndDynKeys.FirstOrDefault(x => x.IsInUse);

            return inuseItem?.LicType ?? eLicenseTypeReg.None;
        }

        /// <summary>
        ///     Sets the inuse license type for this product.
        ///     Returns 'true' if the passed in value is different than
        ///     the previous setting.
        /// </summary>
        /// <param name="newLicTypeInUse">The new lic type (enumeration).</param>
        /// <returns>
        ///     'true' if the new value is different from the old value,
        ///     'false' otherwise.
        /// </returns>
        public bool SetLicenseTypeInUse(eLicenseTypeReg newLicTypeInUse)
        {
            bool outBool = false;
            // At most one item is expected to be in use; only the first one found is cleared.
            var inuseItem = RegLTsAndDynKeys.FirstOrDefault(x => x.IsInUse);
            if(inuseItem != null)
            {
                if(inuseItem.LicType == newLicTypeInUse)
                    return false;

                inuseItem.IsInUse = false;
                outBool = true;
            }

            // Passing NOT_USING_REGISTRY_LICENSE_TYPE only clears the current item, and returns
            // true only if something was in use before.
            if(newLicTypeInUse == eLicenseTypeReg.None)
                return outBool;

            // search again for item specified by passed in arg
            var ltItemType = RegLTsAndDynKeys.FirstOrDefault(x => x.LicType == newLicTypeInUse);
            if(ltItemType == null)
            {
                // An unknown type is added as a non-registry entry. A key type goes to the front
                // so the key-first order holds.
                ltItemType = new LicenseTypeViewModel(_wdwMgr, _evtAgg, newLicTypeInUse, fromRegistry:false);

                if(newLicTypeInUse == eLicenseTypeReg.Key)
                    RegLTsAndDynKeys.Insert(0, ltItemType);
                else
                    RegLTsAndDynKeys.Add(ltItemType);
            }

            ltItemType.IsInUse = true;
            return true;
        }

        /// <summary>
        /// Sets the dyn key LT.
        /// This is called when we get a change to the list of installed products.
        /// </summary>
        public void SetDynKeyLT(USBKeyList keyList)
        {
            LicenseTypeViewModel ltKey;

            // Invariant: if a LOCKED_DYN_LIC entry exists it is at index 0, so only position 0 is
            // checked below.
            if(RegLTsAndDynKeys.Count == 0)
            {
                if(keyList.IsEmpty)
                    return;

                ltKey = new LicenseTypeViewModel(_wdwMgr, _evtAgg, eLicenseTypeReg.Key, fromRegistry: false);
                RegLTsAndDynKeys.Insert(0, ltKey);
                return;
            }

            // we have one or more registry entries, only one of which will be at position[0]
            if(RegLTsAndDynKeys[0].LicType == eLicenseTypeReg.Key)
            {
                // get rid of the ltKey record ONLY if we know it is stale (the key value is 'empty'
                // AND it doesn't come from the registry.
                if(!keyList.IsEmpty)
                    return;

                // A key entry that came from the registry stays, even when no key is present.
                if(RegLTsAndDynKeys[0].IsFromRegistry)
                    return;

                RegLTsAndDynKeys.RemoveAt(0);
                return;
            }

            // first == 'NOT KEY', dig down into the key list to see if we need to add one
            if(keyList.IsEmpty)
                return;

            ltKey = new LicenseTypeViewModel(_wdwMgr, _evtAgg, eLicenseTypeReg.Key, fromRegistry:false);
            RegLTsAndDynKeys.Insert(0, ltKey);
        }


        /// <summary>
        /// Called when a complete registry update ['is_update' (type= boolean) in the application key] happens
        /// - At this point, completely rebuild the LicenseTypeList.
        /// </summary>
        /// <param name="isKeyPluggedIn">
        /// If set to <c>true</c> [is key plugged in].
        /// </param>
        /// <param name="newLicType">The eLicenseTypeReg.</param>
        public void RegistryUpdated(bool isKeyPluggedIn, eLicenseTypeReg newLicType)
        {
            RegistryUpdated(isKeyPluggedIn, new List<eLicenseTypeReg> {newLicType});
        }

        /// <summary>
        /// Called when a complete registry update ['is_update' (type= boolean) in the application key] happens
        /// - At this point, completely rebuild the LicenseTypeList.
        /// </summary>
        /// <param name="isKeyPluggedIn">
        /// If set to <c>true</c> [is key plugged in].
        /// </param>
        /// <param name="newLicTypeList">The new lic type list</param>
        public void RegistryUpdated(bool isKeyPluggedIn, List<eLicenseTypeReg> newLicTypeList)
        {
            // save old list as we'll make comparisons against the incomming
            List<LicenseTypeViewModel> oldLicTypeList = RegLTsAndDynKeys.Select(x=>x).ToList();
            // The old view models are reused below, so their IsInUse state survives the rebuild.
            RegLTsAndDynKeys.Clear();
            RawRegLTs.Clear();


            // Put the key (RMS Extended/Enterprise Key) onto the front of the list
            // if it's plugged in
            if(!newLicTypeList.Contains(eLicenseTypeReg.Key))
            {
                // A dynamic key entry carries over only while the key is plugged in and the
                // registry does not list it itself; otherwise it is dropped.
                var ltKey =
                    oldLicTypeList.FirstOrDefault(
                        x => x.LicType == eLicenseTypeReg.Key && isKeyPluggedIn);
                if(ltKey != null)
                {
                    RegLTsAndDynKeys.Insert(0, ltKey);
                }
            }

            foreach(var newLT in newLicTypeList)
            {
                var existingLT = oldLicTypeList.FirstOrDefault(x => x.LicType == newLT);
                if(existingLT == null)
                {
                    RegLTsAndDynKeys.Add(new LicenseTypeViewModel(_wdwMgr, _evtAgg, newLT, true));
                }
                else
                {
                    // A reused entry is marked as coming from the registry, so SetDynKeyLT will
                    // not remove it later.
                    existingLT.IsFromRegistry = true;
                    RegLTsAndDynKeys.Add(existingLT);
                }
                // RawRegLTs is not filtered here, unlike in the constructors, so
                // NOT_USING_REGISTRY_LICENSE_TYPE can end up in it.
                RawRegLTs.Add(newLT);
            }

            // SetDynKeyLT looks for the key entry at index 0 only.
            putKeyFirst();
        }

        /// <summary>
        /// Several SLS types map to the same registry type (two map to METERED, two to
        /// SINGLE_SEAT), so this conversion cannot be reversed. Unmapped values throw.
        /// </summary>
        public static eLicenseTypeReg SLStoReg(eSLSLicenseType slsLicType)
        {
            switch(slsLicType)
            {
                    case eSLSLicenseType.UNDEFINED:
                    return eLicenseTypeReg.None;

                    case eSLSLicenseType.SINGLE_SEAT_NETWORK:
                    return eLicenseTypeReg.Subscription;

                    case eSLSLicenseType.STAND_ALONE_ID:
                    return eLicenseTypeReg.Key;

                    case eSLSLicenseType.ADVANCED_NETWORK_METERED_ID:
                    return eLicenseTypeReg.Network;

                    case eSLSLicenseType.ADVANCED_NETWORK_SUBSCRIPTION_ID:
                        return eLicenseTypeReg.Network;

                    case eSLSLicenseType.SINGLE_SEAT_ID:
                        return eLicenseTypeReg.Subscription;
                default:
                    throw new ArgumentOutOfRangeException(nameof(slsLicType), slsLicType, null);
            }
        }
        #region private members
        private readonly IEventAggregator _evtAgg;
        private readonly IWindowManager _wdwMgr;
        #endregion
    }

}
