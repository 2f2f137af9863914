using UnityEngine;

/// <summary>
/// Interface for menu panels, all panels will need to implement these 3 functions
/// to control their own visibility state
/// and also default settings from the controls page
/// </summary>
public interface IMenuPanel
{	
	/// <summary>
	/// Display this instance.
	/// </summary>
	void Show();

	/// <summary>
	/// Hide this instance.
	/// </summary>
	void Hide();

    /// <summary>
    /// Apply this instance.
    /// </summary>
    void Apply();
}
