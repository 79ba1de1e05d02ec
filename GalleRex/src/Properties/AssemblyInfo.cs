// Configures log4net from the <log4net> section of RemoteSupportAgent.exe.config when the
// repository is first created (AppConfigManager.SetLogFileName, first statement of OnStartup).
[assembly: log4net.Config.XmlConfigurator(Watch = false)]
