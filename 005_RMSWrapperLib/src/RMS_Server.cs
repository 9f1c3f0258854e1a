/*
 * Represents one discovered server. GetServerDetailsAsync fills in its detail status, and a vendor
 * flag taken from the native server-info call, on the object itself. It initializes the shared
 * native state through RMS_DALDEVAN if needed, but never cleans it up.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using static RMS_Wrapper.RMS_Wrapper;

namespace RMS_WrapperLib
{
    public class RMS_Server
    {
        public string Name { get; set; }
        public string IP { get; set; }
        public bool IsRISAcustomServer { get; set; }
        public eGetServerDetail Status { get; set; } = eGetServerDetail.Unknown;

        public async Task<eGetServerDetail> GetServerDetailsAsync()
        {
            if (!RMS_DALDEVAN.IsInitialized)
                RMS_DALDEVAN.InitRMS();

            var sbServerName = new StringBuilder(Name);
            VLSservInfo vlsInfo = new VLSservInfo();
            var sbUnused1 = new StringBuilder(1000);
            var unused2 = 0;

            // Return codes without a case leave Status as it was, which is Unknown on the first
            // call.
            await Task.Run(() =>
            {
                uint lmStatusGsi = RMS_Wrapper.RMS_Wrapper.VLSgetServInfo(sbServerName, ref vlsInfo, sbUnused1, ref unused2);
                eLmStatusGsi statusGsi = (eLmStatusGsi)lmStatusGsi;
                switch (statusGsi)
                {
                    case eLmStatusGsi.LM_NO_ERROR:
                        Status = eGetServerDetail.Success;
                        IP =  string.Empty;
                        // Flags the server as custom when its vendor text begins with the fixed
                        // prefix checked here.
                        IsRISAcustomServer = vlsInfo.vendor_info.StartsWith("DALDEVAN Tech");
                        break;
                    case eLmStatusGsi.LM_BAD_CHECKSUM:
                        Status = eGetServerDetail.CallingError;
                        break;
                    case eLmStatusGsi.LM_BADFUNC:
                        Status = eGetServerDetail.NotSupported;
                        break;
                    case eLmStatusGsi.LM_NOREAD:
                        Status = eGetServerDetail.NoServerFile;
                        break;
                }
            });

            // Returns the same value now stored in Status, so callers can read either one.
            return Status;
        }
    }
}
