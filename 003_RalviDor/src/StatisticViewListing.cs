using System.ComponentModel;

namespace RalviDor
{
	/// <summary>
	/// Holds the per-user statistic rows shown by the statistic view. The tree fills it on every
	/// refresh; it is static, shared by the whole process and null until the tree creates it.
	/// </summary>
	class StatisticViewListing
	{
		internal static BindingList<StatisticViewList> statisticViewListing { get; set; }
	}
}
