/// <summary>
/// A counter kept in Control. ++ and + raise it, while -- and - stop at zero, and it converts to
/// true only when it is above zero. As a struct, each operator changes and returns a copy, so
/// results must be assigned back, as c++ and c = c - n do.
/// </summary>
public struct Condition
{
	#region Variables
	internal int				Control;
	#endregion
	
	#region Properties
	public int Value
	{
		get
		{
			return this.Control;
		}
	}
	#endregion
	
	#region Methods
  	public void Reset()
	{
		this.Control 				= 0;
	}
	#endregion
	
	#region Operators
	public static Condition operator ++( Condition condition )
	{
		condition.Control++;
		return condition;
	}
	
	public static Condition operator --( Condition condition )
	{
		if ( condition.Control > 0 )
		{
			condition.Control--;
		}
		return condition;
	}
	
	public static Condition operator +( Condition condition, int value )
	{
		condition.Control += value;
		return condition;
	}
	
	public static Condition operator -( Condition condition, int value )
	{
		// Never drops below zero, as with --.
		condition.Control -= value;
		if ( condition.Control < 0 )
		{
			condition.Control = 0;
		}
		return condition;
	}
	
	public static implicit operator bool ( Condition condition )
	{
		return condition.Control > 0;
	}
	#endregion
}
