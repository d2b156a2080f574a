// A stand-in for the add-in interface that Visio loads add-ins through.
namespace Extensibility
{
    /// <summary>
    /// The real enum has more modes than Startup.
    /// </summary>
    public enum ext_ConnectMode { ext_cm_Startup = 1 }

    public enum ext_DisconnectMode { ext_dm_HostShutdown = 0 }

    public interface IDTExtensibility2
    {
        void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref System.Array custom);
        void OnDisconnection(ext_DisconnectMode RemoveMode, ref System.Array custom);
        void OnAddInsUpdate(ref System.Array custom);
        void OnStartupComplete(ref System.Array custom);
        void OnBeginShutdown(ref System.Array custom);
    }
}
