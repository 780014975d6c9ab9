/*
 * Describes an audio endpoint by id, the roles it is default for, a display name and a legacy
 * name, and converts those roles to and from NAudio's Role enum. A null id with roles set stands
 * for "the default device" rather than a specific one. Three static comparisons are offered, from
 * strict field-by-field equality down to id-only matching.
 */
using System;
using NCA = NAudio.CoreAudioApi;

namespace RalviDor
{
	public class AudioDevice
	{
		[Flags]
		public enum Roles
		{
			None = 0,
			Console = 0x1,
			Multimedia = 0x2,
			Communications = 0x4,
		}

		public string Id { get; }

		public Roles DefaultFor { get; }

		public string Name { get; }

		private readonly string _LegacyName;

		/// <summary>
		/// When the legacy name is a prefix of Name, only its length is kept and _LegacyName stays
		/// null; -1 means no prefix was found.
		/// </summary>
		private readonly int LegacyNamePrefixLength = -1;

		public string LegacyName
		{
			get
			{
				if (LegacyNamePrefixLength != -1)
					return Name.Substring(0, LegacyNamePrefixLength);
				else
					return _LegacyName;
			}
		}

		public bool IsDefaultDevice =>
			Id == null && DefaultFor != 0;

		public AudioDevice(string id, Roles defaultFor, string name, string legacyName = null)
		{
			Id = id;
			DefaultFor = defaultFor;
			Name = name;

			// Example: name "Speakers (USB)" with legacyName "Speakers" stores length 8, and
			// LegacyName later returns the first 8 characters of Name.
			if (legacyName != null && name?.StartsWith(legacyName) == true)
			{
				LegacyNamePrefixLength = legacyName.Length;
			}
			else
			{
				_LegacyName = legacyName;
			}
		}

		public static bool Equal(AudioDevice dev1, AudioDevice dev2) =>
			dev1 == null ? dev2 == null
			: dev2 != null && dev1.Id == dev2.Id
				&& dev1.DefaultFor == dev2.DefaultFor
				&& dev1.Name == dev2.Name
				&& dev1.LegacyName == dev2.LegacyName;

		/// <summary>
		/// Ignores names; roles matter only when both ids are null, so two default-device
		/// placeholders match only when they cover the same roles.
		/// </summary>
		public static bool EssentiallyEqual(AudioDevice dev1, AudioDevice dev2) =>
			dev1 == null ? dev2 == null
			: dev2 != null && dev1.Id == dev2.Id
				&& (dev1.Id != null || dev1.DefaultFor == dev2.DefaultFor);

		public static bool EqualIds(AudioDevice dev1, AudioDevice dev2) =>
			dev1 == null ? dev2 == null
			: dev2 != null && dev1.Id == dev2.Id;

		public static Roles ConvertRole(NCA.Role value)
		=> (Roles) (1 << (int) value);

		public static NCA.Role ConvertRole(Roles value)
		=>
			value.HasFlag(Roles.Console) ? NCA.Role.Console
			: value.HasFlag(Roles.Multimedia) ? NCA.Role.Multimedia
			: value.HasFlag(Roles.Communications) ? NCA.Role.Communications
			: 0;
	}
}
