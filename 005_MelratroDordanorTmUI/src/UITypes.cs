/*
 * Declares a parameterless void delegate for background work, and an enum numbered from 1.
 */
namespace Melratro.Dordanor.Tm.UI
{
	public delegate void GenericAsyncWorkerDelegate();
	public enum ListViewSortDataType{DateTime=1, String};
}
