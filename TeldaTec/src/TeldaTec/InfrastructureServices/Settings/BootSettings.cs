/*
 * Paths known before configuration loads: a fixed data file name, the user's local application
 * data folder, and a config folder under the current working directory.
 */
using System;
using System.IO;


namespace TeldaTec.InfrastructureServices.Settings
{
    // Settings avaiable durig boot process = paths,...
    class BootSettings
    {       
        public string LocalAppDataConfigFile { get { return "galtanor_endpoint_data.xml"; } }
        public string LocalAppDataPath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)); } }
        public string ConfigPath { get{return Path.Combine(Environment.CurrentDirectory,"config");}}

      
    }
}
