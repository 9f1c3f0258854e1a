/*
 * Collects the features read from one server, along with two outcomes. SetServerStatus records
 * whether the server could be contacted, and GetFeaturesStatus records how reading the feature
 * list ended. Both start as Unknown until GetFeaturesAsync assigns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RMS_WrapperLib
{
    public class RMSServerFeatures
    {
        public List<RMSFeature> FeatureList { get; } = new List<RMSFeature>();

        public eSetServerStatus SetServerStatus { get; set; }
        public eGetFeaturesStatus GetFeaturesStatus { get; set; }

        public RMSServerFeatures()
        {
            SetServerStatus = eSetServerStatus.Unknown;
            GetFeaturesStatus = eGetFeaturesStatus.Unknown;
        }

        public override string ToString()
        {
            var strSep = Environment.NewLine + " ";
            // Puts the status first, then each feature's counts on its own indented line.
            return string.Format("GetFeaturesStatus={0}{1}", GetFeaturesStatus, strSep) + string.Join(strSep, FeatureList.Select(x => x.NameVersionAllCounts_Str));
        }
    }
}
