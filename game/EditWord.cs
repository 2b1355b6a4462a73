/*
 * Groups the pooled EditBoardPiece cells that spell one editor word and handles clicks on the word
 * as a whole. SetInfo takes a BoardData, lays one piece per letter along its direction, removes
 * each piece's own collider and sizes the word's collider over the letter sprites. Rotate moves
 * the same pieces for a new direction. Update sends messages to the grandparent object: a left
 * click selects, a right click rotates and Escape cancels a selection. A middle click toggles the
 * visible mark locally. Init and Release return the pieces to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditWord : BMRecycler 
{
	private BoxCollider boxCollider;
	private GameObject messageObj;

	private bool isSelected = false;

	private EditBoard.BoardData data;
	public EditBoard.BoardData Data
	{
		get
		{
			return data;
		}
	}

	private List<EditBoardPiece> pieces = new List<EditBoardPiece>();
	public List<EditBoardPiece> Pieces
	{
		get
		{
			return pieces;			
		}
	}
	
	/// <summary>
	/// Distance between neighbouring letter centres in local units; pieces step right for
	/// horizontal words and down for vertical ones.
	/// </summary>
	float WIDTH = 3f;
	
	private bool isVisibleWord = false;
	public bool IsVisibleWord
	{
		get
		{
			return isVisibleWord;
		}
		set
		{
			isVisibleWord = value;
			
			for(int i=0; i<pieces.Count; i++)
			{	
				pieces[i].SetVisibleWord(isVisibleWord);
			}
		}
	}
	
	public bool IsBonusWord
	{
		get;
		set;
	}

	private void Awake()
	{
		boxCollider = GetComponent<BoxCollider>();
	}
	
	/// <summary>
	/// Q disables this word collider while EditBoardPiece enables its own, so the raycast reaches
	/// the board cells instead of the word.
	/// </summary>
	private void Update()
	{
		if(Input.GetKey (KeyCode.Q) == true)
		{
			UseCollider(false);
			return;

		}
		else
		{
			UseCollider(true);
		}


		if(Input.GetMouseButtonDown (0) == true)
		{	
			RaycastHit hit = new RaycastHit ();
			Ray ray = Scene.SceneCamera.ScreenPointToRay (Input.mousePosition);			
			
			if (Physics.Raycast (ray, out hit)) 
			{	
				EditWord temp = hit.transform.gameObject.GetComponent<EditWord> ();
				if(temp == this)
				{
					if(messageObj == null)
					{
						messageObj = transform.parent.parent.gameObject;
					}
					
					if(messageObj != null)
					{	
						messageObj.SendMessage("OnWordSelect", this, SendMessageOptions.DontRequireReceiver);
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
				EditWord temp = hit.transform.gameObject.GetComponent<EditWord> ();
				if(temp == this)
				{
					if(messageObj == null)
					{
						messageObj = transform.parent.parent.gameObject;
					}
					
					if(messageObj != null)
					{	
						messageObj.SendMessage("OnRotate", this, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
		else if(Input.GetMouseButtonDown (2) == true)
		{	
			RaycastHit hit = new RaycastHit ();
			Ray ray = Scene.SceneCamera.ScreenPointToRay (Input.mousePosition);			
			
			if (Physics.Raycast (ray, out hit)) 
			{	
				EditWord temp = hit.transform.gameObject.GetComponent<EditWord> ();
				if(temp == this)
				{	
					IsVisibleWord = !IsVisibleWord;
				}
			}
		}
		else if(Input.GetKeyDown (KeyCode.Escape) == true)
		{
			// Escape has an effect only after an earlier click has cached messageObj, because
			// messageObj is looked up lazily in the click branches.
			if(isSelected == true && messageObj != null)
			{
				messageObj.SendMessage ("OnWordSelectCancel", SendMessageOptions.DontRequireReceiver);
			}
		}
	}	
	
	
	/// <summary>
	/// Abandons every piece to the pool and resets the flags and data, so SetInfo can fill the word
	/// again.
	/// </summary>
	public void Init()
	{
		if(pieces != null)
		{
			for(int i=0; i<pieces.Count; i++)
			{
				BMPool.Abandon(pieces[i].gameObject);
			}			
			
			pieces.Clear ();
		}
		
		
		IsVisibleWord = false;
		IsBonusWord = false;
		
		data = null;
		
	}
	
	public void ChangeData(EditBoard.BoardData _data)
	{
		data = _data;
	}

	public void SetInfo(EditBoard.BoardData _data)
	{
		data = _data;		
		GameObject pieceObj = null;
		EditBoardPiece piece = null;
		float x = 0f;
		
		for( int i=0; i<data.Word.Length; i++)
		{			
			pieceObj = BMPool.GetItem("EditBoardPiece" , transform);
			if(pieceObj != null)
			{				
				piece = pieceObj.GetComponent<EditBoardPiece>();

				// x adds up the piece offsets, and dividing by the letter count gives the centre.
				// For example, three horizontal letters sum to 0+3+6=9, and 9/3=3 is the middle
				// piece; vertical sums are negative.
				if(data.Dir == EditBoard.DIRECTION.HORIZONTAL)
				{
					x += (i * WIDTH);
					pieceObj.transform.localPosition = new Vector3(i * WIDTH, 0 , 0);
				}
				else if(data.Dir == EditBoard.DIRECTION.VERTICAL)
				{
					x += (i * -WIDTH);
					pieceObj.transform.localPosition = new Vector3(0, i * -WIDTH , 0);
				}	

				pieceObj.transform.localScale = Vector3.one;
				pieceObj.transform.eulerAngles = Vector3.zero;

				if(piece != null)
				{	
					// The pieces' own colliders are destroyed so that a raycast hits this word's
					// single collider.
					piece.RemoveBoxCollider();
					
					piece.SetText(data.Word[i].ToString());
					pieces.Add(piece);
				}
			}
		}
		///// 중간 찾기		
		x /= data.Word.Length;

		// The collider takes its size from the combined letter sprite bounds, but it is centred on
		// the averaged offset x and pushed to -2 on z.
		Bounds bound = GetRenderBound(gameObject);
		
		boxCollider.size = bound.size;
		
		if(data.Dir == EditBoard.DIRECTION.HORIZONTAL)
		{	
			//// box 콜라이더 위치 찾기
			boxCollider.center = new Vector3( x , 0 , -2);
		}
		else if(data.Dir == EditBoard.DIRECTION.VERTICAL)
		{
			
			boxCollider.center = new Vector3( 0 , x, -2);
		}
	}

	public void SetColor(Color _color)
	{
		for(int i=0; i<pieces.Count; i++)
		{
			pieces[i].SetTextColor(_color);
		}
	}

	/// <summary>
	/// Selection shows as a red background on every piece; isSelected also controls the Escape
	/// cancel in Update.
	/// </summary>
	public void IsSelecte(bool _isSelecte)
	{
		isSelected = _isSelecte;

		for(int i=0; i<pieces.Count; i++)
		{
			if(_isSelecte == true)
			{
				pieces[i].SetBGColor(Color.red);				
			}
			else
			{
				pieces[i].SetBGColor(Color.white);
				
			}
		}
	}

	public void UseCollider(bool _isOn)
	{
		if(boxCollider != null)
		{
			boxCollider.enabled = _isOn;
		}
	}
	/// <summary>
	/// Reuses the existing pieces without drawing new ones from the pool, so only their positions
	/// and the collider change.
	/// </summary>
	public void Rotate(EditBoard.BoardData _data)
	{
		data = _data;		
		GameObject pieceObj = null;
		float x = 0f;
		
		for( int i=0; i<pieces.Count; i++)
		{			
			pieceObj = pieces[i].gameObject;
			if(pieceObj != null)
			{				
				if(data.Dir == EditBoard.DIRECTION.HORIZONTAL)
				{
					x += (i * WIDTH);
					pieceObj.transform.localPosition = new Vector3(i * WIDTH, 0 , 0);
				}
				else if(data.Dir == EditBoard.DIRECTION.VERTICAL)
				{
					x += (i * -WIDTH);
					pieceObj.transform.localPosition = new Vector3(0, i * -WIDTH , 0);
				}	
				
				pieceObj.transform.localScale = Vector3.one;
				pieceObj.transform.eulerAngles = Vector3.zero;
			}
		}
		///// 중간 찾기		
		x /= pieces.Count;
		
		Bounds bound = GetRenderBound(gameObject);
		
		boxCollider.size = bound.size;
		
		if(data.Dir == EditBoard.DIRECTION.HORIZONTAL)
		{	
			//// box 콜라이더 위치 찾기
			boxCollider.center = new Vector3( x , 0 , -2);
		}
		else if(data.Dir == EditBoard.DIRECTION.VERTICAL)
		{			
			boxCollider.center = new Vector3( 0 , x, -2);
		}
	}

	public override void Release()
	{
		if(pieces != null)
		{
			for(int i=0; i<pieces.Count; i++)
			{
				BMPool.Abandon(pieces[i].gameObject);
			}
			
			pieces.Clear ();
		}
		
		base.Release ();
	}
	
	private Bounds GetRenderBound (GameObject go)
	{
		// Starts from a zero-size box at the word's world position, so the result always contains
		// that point.
		Bounds rc = new Bounds(go.transform.position, Vector3.zero);
		
		foreach (Renderer r in go.GetComponentsInChildren(typeof(Renderer)))
		{
			tk2dSprite sprite = r.gameObject.GetComponent<tk2dSprite>();
			if(sprite == null)
			{
				continue;
			}
			
			if(r.gameObject.activeInHierarchy == true)
			{	
				if(sprite != null)
				{ 
					// Each active sprite counts as a fixed 3.1 by 3.2 box around its renderer
					// centre, whatever its actual renderer size.
					Bounds temp = r.bounds;			
					
					//// 스프라이트 폰트 크기
					temp.size = new Vector3(3.1f, 3.2f, 0);
					
					rc.Encapsulate (temp);
				}
			}	
		}
		
		return rc;
	}
}
