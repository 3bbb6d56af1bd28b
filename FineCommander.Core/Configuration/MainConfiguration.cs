/*
 * Exposes application settings as a configuration section whose typed properties read and write
 * the base ConfigurationElement indexer by a string key. Each getter casts the stored object back
 * to the property type. The key used in the indexer must equal the name given in that property's
 * ConfigurationProperty attribute, or the framework does not find the declared property. The
 * IsReadOnly override lets the setters change values at runtime, and defaults, where declared,
 * come from the attributes rather than from code.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;

namespace FineCommander.Core.Configuration
{
	public sealed class MainConfiguration : ConfigurationSection
	{
		/// <summary>
		/// Returning false makes the base indexer accept assignments, which it refuses for an
		/// element reported as read-only; every setter below relies on this.
		/// </summary>
		public override bool IsReadOnly()
		{
			return false;
		}

		/// <summary>
		/// The validator accepts 1 and 2 inclusive because ExcludeRange is false, so assigning or
		/// loading 0 or 3 fails validation; an absent value yields the default of 2.
		/// </summary>
		[ConfigurationProperty("NumberOfPanels", DefaultValue = 2)]
        [IntegerValidator(
            MinValue = 1,
            MaxValue = 2,
            ExcludeRange = false)]
		public int NumberOfPanels
		{
			get
			{
				return (int)this["NumberOfPanels"];
			}
			set
			{
                this["NumberOfPanels"] = value;
			}
		}

		/// <summary>
		/// The getter casts whatever the indexer holds to Font, so a value stored under this key
		/// must be a Font or null.
		/// </summary>
		[ConfigurationProperty ("FileListFont")]
		public Font FileListFont
		{
			get
			{
				return (Font)this["FileListFont"];
			}
			set
			{
				this ["FileListFont"] = value;
			}
		}

		[ConfigurationProperty ("MainWindowFont")]
		public Font MainWindowFont
		{
			get
			{
				return (Font)this["MainWindowFont"];
			}
			set
			{
				this ["MainWindowFont"] = value;
			}
		}

		[ConfigurationProperty ("VisibleHiddenAndSystemItems")]
		public bool VisibleHiddenAndSystemItems
		{
			get
			{
				return (bool)this["VisibleHiddenAndSystemItems"];
			}
			set
			{
				this ["VisibleHiddenAndSystemItems"] = value;
			}
		}

		[ConfigurationProperty ("IncludeSubDir")]
		public bool IncludeSubDir
		{
			get
			{
				return (bool)this["IncludeSubDir"];
			}
			set
			{
				this ["IncludeSubDir"] = value;
			}
		}

		/// <summary>
		/// The history is stored as one List&lt;string&gt; value under a single key rather than as
		/// a collection element.
		/// </summary>
		[ConfigurationProperty ("CommandLineHistory")]
		public List<string> CommandLineHistory
		{
			get
			{
				return (List<string>) this ["CommandLineHistory"];
			}
			set
			{
				this ["CommandLineHistory"] = value;
			}
		}

		/// <summary>
		/// Ten string slots, CommandButton1 through CommandButton10, follow the same pattern, each
		/// under its own key; the number in the property name and the number in the key must match.
		/// </summary>
		[ConfigurationProperty ("CommandButton1")]
		public string CommandButton1
		{
			get
			{
				return (string)this ["CommandButton1"];
			}
			set
			{
				this ["CommandButton1"] = value;
			}
		}

		[ConfigurationProperty ("CommandButton2")]
		public string CommandButton2
		{
			get
			{
				return (string)this ["CommandButton2"];
			}
			set
			{
				this ["CommandButton2"] = value;
			}
		}

		[ConfigurationProperty ("CommandButton3")]
		public string CommandButton3
		{
			get
			{
				return (string)this ["CommandButton3"];
			}
			set
			{
				this ["CommandButton3"] = value;
			}
		}

		[ConfigurationProperty ("CommandButton4")]
		public string CommandButton4
		{
			get
			{
				return (string)this ["CommandButton4"];
			}
			set
			{
				this ["CommandButton4"] = value;
			}
		}

		[ConfigurationProperty ("CommandButton5")]
		public string CommandButton5
		{
			get
			{
				return (string)this ["CommandButton5"];
			}
			set
			{
				this ["CommandButton5"] = value;
			}
		}

		[ConfigurationProperty ("CommandButton6")]
		public string CommandButton6
		{
			get
			{
				return (string)this ["CommandButton6"];
			}
			set
			{
				this ["CommandButton6"] = value;
			}
		}

		[ConfigurationProperty ("CommandButton7")]
		public string CommandButton7
		{
			get
			{
				return (string)this ["CommandButton7"];
			}
			set
			{
				this ["CommandButton7"] = value;
			}
		}

		[ConfigurationProperty ("CommandButton8")]
		public string CommandButton8
		{
			get
			{
				return (string)this ["CommandButton8"];
			}
			set
			{
				this ["CommandButton8"] = value;
			}
		}

		[ConfigurationProperty ("CommandButton9")]
		public string CommandButton9
		{
			get
			{
				return (string)this ["CommandButton9"];
			}
			set
			{
				this ["CommandButton9"] = value;
			}
		}

		[ConfigurationProperty ("CommandButton10")]
		public string CommandButton10
		{
			get
			{
				return (string)this ["CommandButton10"];
			}
			set
			{
				this ["CommandButton10"] = value;
			}
		}

		/// <summary>
		/// UseRestore and ConfirmUseRestore are separate flags that are read and written
		/// independently; neither setter touches the other.
		/// </summary>
		[ConfigurationProperty ("UseRestore")]
		public bool UseRestore
		{
			get
			{
				return (bool)this ["UseRestore"];
			}
			set
			{
				this ["UseRestore"] = value;
			}
		}

		[ConfigurationProperty ("ConfirmUseRestore")]
		public bool ConfirmUseRestore
		{
			get
			{
				return (bool)this["ConfirmUseRestore"];
			}
			set
			{
				this["ConfirmUseRestore"] = value;
			}
		}

		[ConfigurationProperty ("RestorePath")]
		public string RestorePath
		{
			get
			{
				return (string)this ["RestorePath"];
			}
			set
			{
				this ["RestorePath"] = value;
			}
		}

        /// <summary>
        /// The getter unboxes to RestoreBackupMethodType, so the stored value must be of that enum
        /// type.
        /// </summary>
        [ConfigurationProperty("RestoreBackupMethod")]
	    public RestoreBackupMethodType RestoreBackupMethod
	    {
            get
            {
                return (RestoreBackupMethodType)this["RestoreBackupMethod"];
            }
            set
            {
                this["RestoreBackupMethod"] = value;
            }
	    }

        /// <summary>
        /// When the section does not set this attribute, the getter returns virtualQueue.xml;
        /// unlike VirtualQueuePath, this property has a declared default.
        /// </summary>
        [ConfigurationProperty("VirtualQueueFilename", DefaultValue = "virtualQueue.xml")]
        public string VirtualQueueFilename
        {
            get
            {
                return (string)this["VirtualQueueFilename"];
            }
            set
            {
                this["VirtualQueueFilename"] = value;
            }
        }

        /// <summary>
        /// Defaults to restore.xml when the attribute is absent, in the same way as
        /// VirtualQueueFilename.
        /// </summary>
        [ConfigurationProperty("RestoreFilename", DefaultValue = "restore.xml")]
        public string RestoreFilename
        {
            get
            {
                return (string)this["RestoreFilename"];
            }
            set
            {
                this["RestoreFilename"] = value;
            }
        }

		[ConfigurationProperty ("VirtualQueuePath")]
		public string VirtualQueuePath
		{
			get
			{
				return (string)this ["VirtualQueuePath"];
			}
			set
			{
				this ["VirtualQueuePath"] = value;
			}
		}
	}
}
