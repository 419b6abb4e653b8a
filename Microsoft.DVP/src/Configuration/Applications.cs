using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.DVP.Configuration.Applications.Start;

namespace Microsoft.DVP.Configuration.Applications
{
    /// <summary>
    /// The configuration of the device's applications
    /// </summary>
    public class AppConfiguration
    {
        public FileAssociations fileAssociations;
        public IESettings IESettings;
        public EdgeSettings EdgeSettings;
    }

    /// <summary>
    /// The device's file and protocol associations
    /// </summary>
    public class FileAssociations
    {
        /// <summary>
        /// The inbox associations that default to Edge
        /// </summary>
        public List<FileAssociation> DefaultEdgeAssociations = new List<FileAssociation>();

        /// <summary>
        /// The associations configured now
        /// </summary>
        public List<FileAssociation> CurrentAssociations = new List<FileAssociation>();

        /// <summary>
        /// Finds the association configured now for a file extension or protocol
        /// </summary>
        /// <param name="Identifier">File extension or protocol</param>
        /// <returns>The association, or null when there is none</returns>
        public FileAssociation GetConfiguredFileAssociationForIdentifier(string Identifier)
        {
            return CurrentAssociations.FirstOrDefault(x => string.Equals(x.Identifier, Identifier, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The application that handles a file extension or protocol
    /// </summary>
    public class FileAssociation
    {
        public string Identifier;
        public string AppUserModelID;
        public string IdealApplicationIdentifier;
    }

    /// <summary>
    /// Internet Explorer's settings; a URL is null when it is not configured
    /// </summary>
    public class IESettings
    {
        public List<BrowserHelperObject> BHOs = new List<BrowserHelperObject>();
        public string HKCUHomePage;
        public string DefaultSearchURL;
        public string DefaultSearchFaviconURL;
        public string DefaultSearchSuggestionsURL;
    }

    /// <summary>
    /// An Internet Explorer browser helper object
    /// </summary>
    public class BrowserHelperObject
    {
        public string Name;

        /// <summary>
        /// Status flags; bit 0x01 marks the BHO as disabled
        /// </summary>
        public int Status;
        public bool NoInternetExplorer;
        public bool WillPromptUserToEnable;
    }

    /// <summary>
    /// Edge's settings
    /// </summary>
    public class EdgeSettings
    {
        /// <summary>
        /// The partner code, or null when the device has none
        /// </summary>
        public NativePartnerCode NativePartnerCode;
    }

    /// <summary>
    /// Edge's partner code
    /// </summary>
    public class NativePartnerCode
    {
        public string CodeValue;
    }

    /// <summary>
    /// The applications pinned on the device
    /// </summary>
    public class AppInventory
    {
        public StartMenu StartMenu;
        public TaskBar TaskBar;
    }
}
