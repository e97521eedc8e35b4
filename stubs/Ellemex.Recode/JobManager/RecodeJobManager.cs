// Stand-in for the engine's job manager: holds the devices and their profiles, read from and saved to a profiles XML file; creates, finds and deletes custom profiles.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Ellemex.Recode.JobManager
{
    public class RecodeJobManager
    {
        private static RecodeJobManager _current;
        private readonly ObservableCollection<RecodeDevice> _devices = new ObservableCollection<RecodeDevice>();
        private readonly RecodeBaseProfile _masterCustomProfile;

        /// <summary>
        /// Reads the devices and profiles of the file, or the profiles shipped with the engine when
        /// the file does not exist; profiles it can't read are left out.
        /// </summary>
        public RecodeJobManager(string profilesFilePath)
        {
            ProfilesFilePath = profilesFilePath;
            XElement root = !string.IsNullOrEmpty(profilesFilePath) && File.Exists(profilesFilePath)
                ? XDocument.Load(profilesFilePath).Root
                : XDocument.Load(typeof(RecodeJobManager).Assembly.GetManifestResourceStream("RecodeProfiles.xml")).Root;
            foreach (XElement deviceNode in root.Elements("Device"))
            {
                RecodeDevice device = new RecodeDevice
                {
                    Name = (string)deviceNode.Attribute("Name"),
                    LocalizedName = (string)deviceNode.Attribute("LocalizedName") ?? (string)deviceNode.Attribute("Name"),
                    GUID = (string)deviceNode.Attribute("GUID"),
                    DefaultProfileGUID = (string)deviceNode.Attribute("DefaultProfileGUID"),
                    IsUserDefined = (bool?)deviceNode.Attribute("IsUserDefined") ?? false,
                };
                foreach (XElement profileNode in deviceNode.Elements(RecodeBaseProfile.NodeName))
                {
                    RecodeBaseProfile profile = new RecodeBaseProfile(profileNode);
                    if (profile.IsAvailable)
                    {
                        device.BaseProfiles.Add(profile);
                    }
                }
                _devices.Add(device);
            }
            XElement masterNode = root.Elements("MasterCustomProfile").Elements(RecodeBaseProfile.NodeName).FirstOrDefault();
            _masterCustomProfile = masterNode == null ? null : new RecodeBaseProfile(masterNode);
            _current = this;
        }

        public string ProfilesFilePath { get; private set; }

        /// <summary>
        /// The profile new custom profiles derive from when none is chosen (the profiles file's
        /// MasterCustomProfile).
        /// </summary>
        public static object MasterCustomProfile
        {
            get { return _current == null ? null : _current._masterCustomProfile; }
        }

        public ObservableCollection<RecodeDevice> AllDevices
        {
            get { return _devices; }
        }

        public IEnumerable<RecodeBaseProfile> AllBaseProfiles
        {
            get { return _devices.SelectMany(d => d.BaseProfiles); }
        }

        /// <summary>
        /// The profile a custom profile was made from (its parent); the profile itself when it has
        /// no parent that is known.
        /// </summary>
        public static RecodeBaseProfile GetMasterProfile(RecodeBaseProfile profile)
        {
            if (profile == null || _current == null || string.IsNullOrEmpty(profile.ParentGUID))
            {
                return profile;
            }
            return _current.GetProfileByGUID(profile.ParentGUID) ?? profile;
        }

        public RecodeDevice GetDeviceByName(string name)
        {
            return _devices.FirstOrDefault(d => d.Name == name);
        }

        public RecodeBaseProfile GetProfileByGUID(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }
            return AllBaseProfiles.Concat(new[] { _masterCustomProfile }).FirstOrDefault(p => p != null && string.Equals(p.GUID, guid, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool IsUniqueProfileName(string name)
        {
            return !AllBaseProfiles.Any(p => string.Equals(p.ProfileName, name, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Creates a custom profile with the settings of the source profile in the device; its
        /// parent is the source (or the source's parent when the source is a custom profile).
        /// Null when there is no device or the name is taken.
        /// </summary>
        public RecodeBaseProfile GetNewProfile(string name, RecodeBaseProfile source, RecodeDevice device)
        {
            if (device == null || source == null || string.IsNullOrEmpty(name) || !IsUniqueProfileName(name))
            {
                return null;
            }
            RecodeBaseProfile profile = new RecodeBaseProfile();
            string guid = profile.GUID;
            profile.CopyFrom(source);
            profile.GUID = guid;
            profile.ProfileName = name;
            profile.ParentGUID = source.IsUserDefined && !string.IsNullOrEmpty(source.ParentGUID) ? source.ParentGUID : source.GUID;
            profile.DeviceGUID = device.GUID;
            profile.IsUserDefined = true;
            device.BaseProfiles.Add(profile);
            return profile;
        }

        public void DeleteProfile(RecodeBaseProfile profile)
        {
            foreach (RecodeDevice device in _devices)
            {
                device.BaseProfiles.Remove(profile);
            }
        }

        /// <summary>
        /// Writes the devices and profiles to the profiles file.
        /// </summary>
        public void SaveProfiles()
        {
            if (string.IsNullOrEmpty(ProfilesFilePath))
            {
                return;
            }
            XElement root = new XElement("RecodeProfiles",
                _devices.Select(d => new XElement("Device",
                    new XAttribute("Name", d.Name ?? string.Empty),
                    new XAttribute("LocalizedName", d.LocalizedName ?? string.Empty),
                    new XAttribute("GUID", d.GUID ?? string.Empty),
                    new XAttribute("DefaultProfileGUID", d.DefaultProfileGUID ?? string.Empty),
                    new XAttribute("IsUserDefined", d.IsUserDefined),
                    d.BaseProfiles.Select(p => p.SaveToNode()))),
                _masterCustomProfile == null ? null : new XElement("MasterCustomProfile", _masterCustomProfile.SaveToNode()));
            string folder = Path.GetDirectoryName(ProfilesFilePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            new XDocument(root).Save(ProfilesFilePath);
        }
    }
}
