/*
 * A board cell for the level editor: it shows one letter over a background, passes clicks to its
 * parent object by SendMessage and counts how many times its letter has been set. Clicks reach it
 * only while Q is held, because Update enables the collider just then. A left click sends
 * OnSetWord and a right click sends OnSelectBonusWord. SetText and Rollback work as a pair: each
 * non-empty SetText adds one to SameWordCount, and each Rollback removes one and clears the cell
 * when the count reaches zero. Release restores a collider that RemoveBoxCollider destroyed before
 * the piece returns to the pool.
 */
using UnityEngine;
using TMPro;
using System;

public class EditBoardPiece : BMRecycler 
{
	[SerializeField]
	private TextMeshPro text;
	[SerializeField]
	private tk2dSprite bg;

	private GameObject messageObj;
	private BoxCollider boxCollider;

	public Point point { get ; private set ; }	

	public bool IsContain { get ; private set ; }

	[SerializeField]
	private tk2dSprite visibleMark;

	public int SameWordCount { get ; private set ; }

	private void Awake()
	{
		boxCollider = GetComponent<BoxCollider>();
		if(boxCollider == null)
		{
			boxCollider = gameObject.AddComponent<BoxCollider>();
		}
	}	

	/// <summary>
	/// Holding Q enables this collider, and without Q the collider is disabled and the rest of
	/// Update is skipped. EditWord does the opposite, so Q moves clicks from whole words to single
	/// cells.
	/// </summary>
	private void Update()
	{
		if(Input.GetKey (KeyCode.Q) == true)
		{
			UseCollider(true);
		}
		else
		{
			UseCollider(false);
			return;
		}

		if(Input.GetMouseButtonDown (0) == true)
		{	
			RaycastHit hit = new RaycastHit ();
			Ray ray = Scene.SceneCamera.ScreenPointToRay (Input.mousePosition);			
			
			if (Physics.Raycast (ray, out hit)) 
			{	
				// Every piece casts the same ray, so only the piece whose collider was hit acts on
				// the click.
				EditBoardPiece temp = hit.transform.gameObject.GetComponent<EditBoardPiece> ();
				if(temp == this)
				{
					if(messageObj == null)
					{
						messageObj = transform.parent.gameObject;
					}

					if(messageObj != null)
					{
						messageObj.SendMessage("OnSetWord", this, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
		else if(Input.GetMouseButtonDown (1) == true)
		{
			RaycastHit hit = new RaycastHit ();
			Ray ray = Scene.SceneCamera.ScreenPointToRay (Input.mousePosition);			
			
			if (Physics.Raycast (ray, out hit)) 
			{	
				EditBoardPiece temp = hit.transform.gameObject.GetComponent<EditBoardPiece> ();
				if(temp == this)
				{
					if(messageObj == null)
					{
						messageObj = transform.parent.gameObject;
					}
					
					if(messageObj != null)
					{	
						messageObj.SendMessage("OnSelectBonusWord", this, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}	
	public void SetInfo(Point _point)
	{
		this.point = _point;

		this.SetText (null);
	}

	public void SetTextColor(Color _color)
	{
		text.color = _color;
	}

	public void SetText(string word)
	{
		text.text = word;
		text.ForceMeshUpdate ();

		SetVisibleWord (false);

		if(string.IsNullOrEmpty(word) == false)
		{			
			IsContain = true;

			// Two non-empty SetText calls bring the count to 2, so one Rollback keeps the letter
			// and a second one clears it.
			SameWordCount ++;
		}
		else
		{
			text.color = Color.white;
			IsContain = false;
			SameWordCount = 0;
		}

		text.gameObject.SetActive (IsContain);
	}

	public void Rollback()
	{
		SameWordCount --;

		if(SameWordCount <= 0)
		{
			SetText (null);			
		}
	}

	/// <summary>
	/// A cell is usable when it is empty or already holds exactly this text. string.Equals compares
	/// case-sensitively, so "a" does not match "A".
	/// </summary>
	public bool CanUse(string word)
	{
		//// 비어있으면 사용 가능
		if(string.IsNullOrEmpty(text.text) == true)
		{
			return true;
		}
		else
		{
			if(text.text.Equals(word))
			{
				return true;
			}
		}

		return false;
	}

	public void RemoveBoxCollider()
	{
		if(boxCollider != null)
		{
			Destroy(boxCollider);
			boxCollider = null;
		}
	}

	public void UseCollider(bool _isOn)
	{
		if(boxCollider != null)
		{
			boxCollider.enabled = _isOn;
		}
	}

	public void SetBGColor(Color _color)
	{
		bg.color = _color;
	}

	public void SetVisibleWord(bool _isOn)
	{
		visibleMark.gameObject.SetActive (_isOn);
	}

	public string Word
	{
		get
		{
			return text.text;
		}
	}

	public override void Release ()
	{
		transform.localScale = Vector3.one;
		transform.localEulerAngles = Vector3.zero;
		// A piece that served in a word lost its collider, and a board cell needs one.
		if(boxCollider == null)
		{
			boxCollider = gameObject.AddComponent<BoxCollider>();
		}

		base.Release ();
	}
}
