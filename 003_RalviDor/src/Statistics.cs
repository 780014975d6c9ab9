/*
 * Four observable data classes hold values for data binding: per-user dictation and document
 * statistics, a named statistics folder with its unfinished count and time as text, and two kinds
 * of toolbar button state. Each class keeps its values in private fields. Each public setter
 * writes its field and then raises PropertyChanged with the property's own name, so a bound view
 * re-reads only that property. No setter compares the new value with the old one, so assigning the
 * same value still raises the event. The classes share no state and need no call order; every
 * field keeps its initializer until it is first set.
 */
using System;
using System.ComponentModel;

namespace RalviDor
{
	/// <summary>
	/// Holds a user name and path, and a count and summed time for each of several groups:
	/// unfinished, finished, finished-today and sent dictations, and documents. It also holds
	/// separate Visual time values for three groups and tooltip text for four.
	/// </summary>
	public class StatisticViewList : INotifyPropertyChanged
	{
		private String userName = String.Empty;
		private String userPath = String.Empty;
		/// <summary>
		/// Counts are stored as double, like the summed times, and every numeric field starts at 0
		/// until a setter assigns it.
		/// </summary>
		private double countUnfinishedDictations;
		private double sumTimeUnfinishedDictations;
		/// <summary>
		/// The three Visual sums are fields separate from the matching SumTime values. Nothing in
		/// this class derives one from the other, so a caller must set both to keep them in step.
		/// </summary>
		private double sumTimeUnfinishedDictationsVisual;
		private double sumTimeFinishedDictationsVisual;
		private double sumTimeSendedDictationsVisual;
		private double countFinishedDictations;
		private double sumTimeFinishedDictations;
		private double countFinishedToDayDictations;
		private double sumTimeFinishedToDayDictations;
		private double countSendedDictations;
		private double sumTimeSendedDictations;
		private double countDocuments;
		private double sumTimeDocuments;
		/// <summary>
		/// The string fields start as String.Empty, so reading a property before it is first set
		/// returns an empty string rather than null.
		/// </summary>
		private String tooltipUnfinishedDictations = String.Empty;
		private String tooltipFinishedDictations = String.Empty;
		private String tooltipSendedDictations = String.Empty;
		private String tooltipDocuments = String.Empty;

		public String UserName
		{
			get { return userName; }
			set
			{
				userName = value;
				// The literal passed here must match the property name exactly. If it does not,
				// for example after the property is renamed, the event carries a name no binding
				// listens for, and the view keeps showing the old value.
				NotifyPropertyChanged("UserName");
			}
		}

		public String UserPath
		{
			get { return userPath; }
			set
			{
				userPath = value;
				NotifyPropertyChanged("UserPath");
			}
		}

		public double CountUnfinishedDictations
		{
			get { return countUnfinishedDictations; }
			set
			{
				countUnfinishedDictations = value;
				NotifyPropertyChanged("CountUnfinishedDictations");
			}
		}

		public double SumTimeUnfinishedDictations
		{
			get { return sumTimeUnfinishedDictations; }
			set
			{
				sumTimeUnfinishedDictations = value;
				NotifyPropertyChanged("SumTimeUnfinishedDictations");
			}
		}

		public double SumTimeUnfinishedDictationsVisual
		{
			get { return sumTimeUnfinishedDictationsVisual; }
			set
			{
				sumTimeUnfinishedDictationsVisual = value;
				NotifyPropertyChanged("SumTimeUnfinishedDictationsVisual");
			}
		}

		public double SumTimeFinishedDictationsVisual
		{
			get { return sumTimeFinishedDictationsVisual; }
			set
			{
				sumTimeFinishedDictationsVisual = value;
				NotifyPropertyChanged("SumTimeFinishedDictationsVisual");
			}
		}

		public double SumTimeSendedDictationsVisual
		{
			get { return sumTimeSendedDictationsVisual; }
			set
			{
				sumTimeSendedDictationsVisual = value;
				NotifyPropertyChanged("SumTimeSendedDictationsVisual");
			}
		}

		public String TooltipUnfinishedDictations
		{
			get { return tooltipUnfinishedDictations; }
			set
			{
				tooltipUnfinishedDictations = value;
				NotifyPropertyChanged("TooltipUnfinishedDictations");
			}
		}

		public double CountFinishedDictations
		{
			get { return countFinishedDictations; }
			set
			{
				countFinishedDictations = value;
				NotifyPropertyChanged("CountFinishedDictations");
			}
		}

		public double SumTimeFinishedDictations
		{
			get { return sumTimeFinishedDictations; }
			set
			{
				sumTimeFinishedDictations = value;
				NotifyPropertyChanged("SumTimeFinishedDictations");
			}
		}

		/// <summary>
		/// No setter checks any relationship between values, for example that the today count does
		/// not exceed the finished count. Every value is accepted as given, including negatives.
		/// </summary>
		public double CountFinishedToDayDictations
		{
			get { return countFinishedToDayDictations; }
			set
			{
				countFinishedToDayDictations = value;
				NotifyPropertyChanged("CountFinishedToDayDictations");
			}
		}

		public double SumTimeFinishedToDayDictations
		{
			get { return sumTimeFinishedToDayDictations; }
			set
			{
				sumTimeFinishedToDayDictations = value;
				NotifyPropertyChanged("SumTimeFinishedToDayDictations");
			}
		}

		public String TooltipFinishedDictations
		{
			get { return tooltipFinishedDictations; }
			set
			{
				tooltipFinishedDictations = value;
				NotifyPropertyChanged("TooltipFinishedDictations");
			}
		}

		public double CountSendedDictations
		{
			get { return countSendedDictations; }
			set
			{
				countSendedDictations = value;
				NotifyPropertyChanged("CountSendedDictations");
			}
		}

		public double SumTimeSendedDictations
		{
			get { return sumTimeSendedDictations; }
			set
			{
				sumTimeSendedDictations = value;
				NotifyPropertyChanged("SumTimeSendedDictations");
			}
		}

		public String TooltipSendedDictations
		{
			get { return tooltipSendedDictations; }
			set
			{
				tooltipSendedDictations = value;
				NotifyPropertyChanged("TooltipSendedDictations");
			}
		}

		public double CountDocuments
		{
			get { return countDocuments; }
			set
			{
				countDocuments = value;
				NotifyPropertyChanged("CountDocuments");
			}
		}

		public double SumTimeDocuments
		{
			get { return sumTimeDocuments; }
			set
			{
				sumTimeDocuments = value;
				NotifyPropertyChanged("SumTimeDocuments");
			}
		}

		public String TooltipDocuments
		{
			get { return tooltipDocuments; }
			set
			{
				tooltipDocuments = value;
				NotifyPropertyChanged("TooltipDocuments");
			}
		}

		/// <summary>
		/// Every setter in this class raises this only after its field is updated, so a handler
		/// that reads the property sees the new value.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The same helper is repeated in each class. It does nothing when no handler is attached;
		/// otherwise it passes this instance as the sender and the given name in the event args.
		/// </summary>
		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
	}

	/// <summary>
	/// Pairs a statistic name with a folder, and carries the unfinished count and time already as
	/// strings, unlike the double values in StatisticViewList.
	/// </summary>
	public class StatisticFolderList : INotifyPropertyChanged
	{
		private string statisticName = "";
		public string StatisticName
		{
			get { return statisticName; }
			set
			{
				statisticName = value;
				NotifyPropertyChanged("StatisticName");
			}
		}

		private String statisticFolder = "";
		public String StatisticFolder
		{
			get { return statisticFolder; }
			set
			{
				statisticFolder = value;
				NotifyPropertyChanged("StatisticFolder");
			}
		}

		/// <summary>
		/// Starts true, so a new entry counts as visible until a caller sets it false.
		/// </summary>
		private bool isVisible = true;
		public bool IsVisible
		{
			get { return isVisible; }
			set
			{
				isVisible = value;
				NotifyPropertyChanged("IsVisible");
			}
		}

		/// <summary>
		/// Count and time are kept as text, so any number formatting must happen before assignment.
		/// Both start as empty strings.
		/// </summary>
		private string statisticUnfinishedCount = "";
		public string StatisticUnfinishedCount
		{
			get { return statisticUnfinishedCount; }
			set
			{
				statisticUnfinishedCount = value;
				NotifyPropertyChanged("StatisticUnfinishedCount");
			}
		}

		private string statisticUnfinishedTime = "";
		public string StatisticUnfinishedTime
		{
			get { return statisticUnfinishedTime; }
			set
			{
				statisticUnfinishedTime = value;
				NotifyPropertyChanged("StatisticUnfinishedTime");
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
	}

	/// <summary>
	/// Describes one toolbar entry: index, key, label, enabled and visibility flags, animation
	/// type, tooltip, and, for both the enabled and disabled image, a style name and a
	/// System.Windows.Style object.
	/// </summary>
	public class ToolBarImageList : INotifyPropertyChanged
	{
		/// <summary>
		/// The property is declared before its backing field, which C# allows; indexValue starts at
		/// 0.
		/// </summary>
		public int IndexValue
		{
			get { return indexValue; }
			set
			{
				indexValue = value;
				NotifyPropertyChanged("IndexValue");
			}
		}
		private int indexValue;

		private string keyName = "";
		public string KeyName
		{
			get { return keyName; }
			set
			{
				keyName = value;
				NotifyPropertyChanged("KeyName");
			}
		}

		private string labelName = "";
		public string LabelName
		{
			get { return labelName; }
			set
			{
				labelName = value;
				NotifyPropertyChanged("LabelName");
			}
		}

		private bool isEnabled = true;
		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				NotifyPropertyChanged("IsEnabled");
			}
		}

		private bool isVisible = true;
		public bool IsVisible
		{
			get { return isVisible; }
			set
			{
				isVisible = value;
				NotifyPropertyChanged("IsVisible");
			}
		}

		/// <summary>
		/// IsUserVisible is a flag separate from IsVisible, and both start true. This class never
		/// combines them, so the code that reads them decides how they interact.
		/// </summary>
		private bool isUserVisible = true;
		public bool IsUserVisible
		{
			get { return isUserVisible; }
			set
			{
				isUserVisible = value;
				NotifyPropertyChanged("IsUserVisible");
			}
		}

		private String animationType = String.Empty;
		public String AnimationType
		{
			get { return animationType; }
			set
			{
				animationType = value;
				NotifyPropertyChanged("AnimationType");
			}
		}

		private String toolTip = String.Empty;
		public String ToolTip
		{
			get { return toolTip; }
			set
			{
				toolTip = value;
				NotifyPropertyChanged("ToolTip");
			}
		}

		/// <summary>
		/// Unlike the other strings in this class, the two style-name fields have no initializer,
		/// so they stay null until they are set.
		/// </summary>
		private String styleNameImageEnabled;
		public String StyleNameImageEnabled
		{
			get { return styleNameImageEnabled; }
			set
			{
				styleNameImageEnabled = value;
				NotifyPropertyChanged("StyleNameImageEnabled");
			}
		}

		private String styleNameImageDisabled;
		public String StyleNameImageDisabled
		{
			get { return styleNameImageDisabled; }
			set
			{
				styleNameImageDisabled = value;
				NotifyPropertyChanged("StyleNameImageDisabled");
			}
		}

		/// <summary>
		/// The style names and the Style objects are independent properties. Setting a name does
		/// not load or change the matching Style, so a caller that uses both must assign both.
		/// </summary>
		private System.Windows.Style styleImageEnabled;
		public System.Windows.Style StyleImageEnabled
		{
			get { return styleImageEnabled; }
			set
			{
				styleImageEnabled = value;
				NotifyPropertyChanged("StyleImageEnabled");
			}
		}

		private System.Windows.Style styleImageDisabled;
		public System.Windows.Style StyleImageDisabled
		{
			get { return styleImageDisabled; }
			set
			{
				styleImageDisabled = value;
				NotifyPropertyChanged("StyleImageDisabled");
			}
		}


		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
	}

	/// <summary>
	/// Holds the same index, key, flags and tooltip as ToolBarImageList, but has no label,
	/// animation type or Style objects.
	/// </summary>
	public class ToolBarSaveImageList : INotifyPropertyChanged
	{
		public int IndexValue
		{
			get { return indexValue; }
			set
			{
				indexValue = value;
				NotifyPropertyChanged("IndexValue");
			}
		}
		private int indexValue;

		private string keyName = "";
		public string KeyName
		{
			get { return keyName; }
			set
			{
				keyName = value;
				NotifyPropertyChanged("KeyName");
			}
		}

		private bool isEnabled = true;
		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				NotifyPropertyChanged("IsEnabled");
			}
		}

		private bool isVisible = true;
		public bool IsVisible
		{
			get { return isVisible; }
			set
			{
				isVisible = value;
				NotifyPropertyChanged("IsVisible");
			}
		}

		private bool isUserVisible = true;
		public bool IsUserVisible
		{
			get { return isUserVisible; }
			set
			{
				isUserVisible = value;
				NotifyPropertyChanged("IsUserVisible");
			}
		}

		private String toolTip = String.Empty;
		public String ToolTip
		{
			get { return toolTip; }
			set
			{
				toolTip = value;
				NotifyPropertyChanged("ToolTip");
			}
		}

		/// <summary>
		/// Here StyleImageDisabled and StyleImageEnabled are strings starting empty, while
		/// ToolBarImageList uses the same names for Style-typed properties, so values cannot be
		/// assigned directly between the two classes.
		/// </summary>
		private String styleImageDisabled = "";
		public String StyleImageDisabled
		{
			get { return styleImageDisabled; }
			set
			{
				styleImageDisabled = value;
				NotifyPropertyChanged("StyleImageDisabled");
			}
		}

		private String styleImageEnabled = "";
		public String StyleImageEnabled
		{
			get { return styleImageEnabled; }
			set
			{
				styleImageEnabled = value;
				NotifyPropertyChanged("StyleImageEnabled");
			}
		}

		/// <summary>
		/// Raised by each setter below after its field is written, exactly as in the other three
		/// classes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
	}
}
