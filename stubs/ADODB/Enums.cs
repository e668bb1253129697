// STAND-IN: ADO (COM, the ADODB interop assembly): the enumerations the program names, with
// ADO's values. See Connection.cs.
namespace ADODB
{
	/// <summary>Whether an object is open (ADO's ObjectStateEnum).</summary>
	public enum ObjectStateEnum
	{
		adStateClosed = 0,
		adStateOpen = 1
	}

	/// <summary>Where a cursor lives (ADO's CursorLocationEnum).</summary>
	public enum CursorLocationEnum
	{
		adUseClient = 3
	}

	/// <summary>The kind of cursor a recordset opens (ADO's CursorTypeEnum).</summary>
	public enum CursorTypeEnum
	{
		adOpenForwardOnly = 0
	}

	/// <summary>How a recordset locks while editing (ADO's LockTypeEnum).</summary>
	public enum LockTypeEnum
	{
		adLockBatchOptimistic = 4
	}

	/// <summary>Which records an operation affects (ADO's AffectEnum).</summary>
	public enum AffectEnum
	{
		adAffectCurrent = 1,
		adAffectAll = 3
	}
}
