/*
 * Self-update provider whose two members always return null: no available version and no
 * downloader.
 */
using System;

namespace Cyviza.Common.Installation.Updating
{
    public class DisabledSelfUpdateProviderDummy : ISelfUpdateProvider
    {
        public System.Version GetAvailableSelfVersion()
        {
            return null;
        }

        public Cyviza.Common.WCF.WcfFileTransfer GetSelfDownloader()
        {
            return null;
        }
    }
}
