//------------------------------------------------------------------------------
// The settings class in the shape the Visual Studio settings designer generates. Every URL
// defaults to the download service's stand-in on this machine (stubs/ApiServer).
//------------------------------------------------------------------------------

using System.Configuration;
using System.Diagnostics;

namespace MeltaTix.Properties
{
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("http://localhost:5080/oauth/initialize/")]
        public string OauthGetTempToken
        {
            get { return (string)this["OauthGetTempToken"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("http://localhost:5080/oauth/login/")]
        public string OauthAuthorizeTempToken
        {
            get { return (string)this["OauthAuthorizeTempToken"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("http://localhost:5080/oauth/token/")]
        public string OauthGetToken
        {
            get { return (string)this["OauthGetToken"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("http://localhost:5080/user/details/")]
        public string GetUserDetails
        {
            get { return (string)this["GetUserDetails"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("http://localhost:5080/game/details/")]
        public string GetGameDetails
        {
            get { return (string)this["GetGameDetails"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("http://localhost:5080/downloader/installer/")]
        public string GetInstallerLink
        {
            get { return (string)this["GetInstallerLink"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("http://localhost:5080/downloader/extra/")]
        public string GetExtraLink
        {
            get { return (string)this["GetExtraLink"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("http://localhost:5080/log/")]
        public string SendLogFile
        {
            get { return (string)this["SendLogFile"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("http://localhost:5080/version/")]
        public string ApiStable
        {
            get { return (string)this["ApiStable"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("meltatix-downloader")]
        public string ConsumerKey
        {
            get { return (string)this["ConsumerKey"]; }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("meltatix-downloader-secret")]
        public string ConsumerSecret
        {
            get { return (string)this["ConsumerSecret"]; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string OutDir
        {
            get { return (string)this["OutDir"]; }
            set { this["OutDir"] = value; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("2")]
        public int Threads
        {
            get { return (int)this["Threads"]; }
            set { this["Threads"] = value; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool AutomaticAppStart
        {
            get { return (bool)this["AutomaticAppStart"]; }
            set { this["AutomaticAppStart"] = value; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool AutomaticInstallerLaunch
        {
            get { return (bool)this["AutomaticInstallerLaunch"]; }
            set { this["AutomaticInstallerLaunch"] = value; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool DownloadLimit
        {
            get { return (bool)this["DownloadLimit"]; }
            set { this["DownloadLimit"] = value; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool DlTimeLimitEnabled
        {
            get { return (bool)this["DlTimeLimitEnabled"]; }
            set { this["DlTimeLimitEnabled"] = value; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("500")]
        public int MaxSpeed
        {
            get { return (int)this["MaxSpeed"]; }
            set { this["MaxSpeed"] = value; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("22:00")]
        public string DlTimeLimitFrom
        {
            get { return (string)this["DlTimeLimitFrom"]; }
            set { this["DlTimeLimitFrom"] = value; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("06:00")]
        public string DlTimeLimitTo
        {
            get { return (string)this["DlTimeLimitTo"]; }
            set { this["DlTimeLimitTo"] = value; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0")]
        public int MaxRate
        {
            get { return (int)this["MaxRate"]; }
            set { this["MaxRate"] = value; }
        }
    }
}
