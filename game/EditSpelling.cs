/*
 * A pooled letter sprite that takes the sprite named NORMAL_ plus the lowercased letter, for
 * example NORMAL_a for 'A', and is tinted red while selected.
 */
using UnityEngine;

public class EditSpelling : BMRecycler 
{
	[SerializeField]
	private tk2dSprite word;

	private char spelling;
	public char Word
	{
		get
		{
			return spelling;
		}
	}
	public void SetInfo( char spelling)
	{
		this.spelling = spelling;
		word.spriteName = string.Format("NORMAL_{0}", spelling.ToString ().ToLower ());
	}

	public void Select(bool _isOn)
	{
		if(_isOn == true)
		{
			word.color = Color.red;
		}
		else
		{
			word.color = Color.white;
		}
	}
	
}
