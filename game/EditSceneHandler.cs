/*
 * Draws the level editor's immediate-mode button panel and forwards each press to the EditBoard.
 * The scene callbacks are empty. The buttons are chained with else-if, so at most one action runs
 * per OnGUI call, and a button later in the chain is evaluated only when no earlier one was
 * pressed.
 */
using UnityEngine;

public class EditSceneHandler : MonoBehaviour , IHandlerBase, IGameScene 
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private EditBoard editBoard;

	public void DoDataExchange()
	{
	}

	public void OnEnterScene( object param )
	{
	}

	public void OnLeaveScene()
	{
	}

	private void OnGUI()
	{
		if( GUI.Button(new Rect(100 , 0 , 100 , 100 ) , "SaveLevel" ))
		{
			editBoard.SaveLevel ();
		}
		else if( GUI.Button(new Rect(200 , 0 , 100 , 100 ) , "NewBoard" ))
		{
			// NewBoard calls SplitWord and then GenerateBoard(true, 0), in that order.
			editBoard.SplitWord ();
			editBoard.GenerateBoard(true, 0);
		}		
		else if( GUI.Button(new Rect(300 , 0 , 100 , 100 ) , "ReadLevel" ))
		{
			editBoard.LoadLevel ();
		}
		else if( GUI.Button(new Rect(400 , 0 , 100 , 100 ) , "MakePackage" ))
		{
			editBoard.MakePackage ();
		}
		else if( GUI.Button(new Rect(500 , 0 , 100 , 100 ) , "ChangeBoard" ))
		{
			editBoard.ChangeBoard ();
		}
		else if( GUI.Button(new Rect(0 , 0 , 100 , 100 ) , "MakeSpelling" ))
		{
			editBoard.MakeSpelling (null);
		}
		else if( GUI.Button(new Rect(100 , 100 , 100 , 100 ) , "MakeBonusWord" ))
		{
			editBoard.MakeBonusWord ();
		}
		else if( GUI.Button(new Rect(200 , 100 , 100 , 100 ) , "RemoveBonusWord" ))
		{
			editBoard.RemoveBonusWord ();
		}
		else if( GUI.Button(new Rect(0 , 1000 , 100 , 100 ) , "Change Mode" ))
		{
			// Toggles the data set between A and B. An empty or B postfix becomes A, and any other
			// value becomes B. The choice is stored in PlayerPrefs under DataSet and saved
			// immediately.
			if(string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()) == true ||
			   DataContainer<Data.Root>.GetPostfix().Equals("B") == true)
			{
				DataContainer<Data.Root>.SetPostfix("A");
				PlayerPrefs.SetString("DataSet", "A");
			}
			else
			{
				DataContainer<Data.Root>.SetPostfix("B");
				PlayerPrefs.SetString("DataSet", "B");
			}

			PlayerPrefs.Save ();
		}
		else if( GUI.Button(new Rect(200 , 1000 , 100 , 100 ) , "<<" ))
		{
			editBoard.LoadAnswerInfoLevel ("<<");
		}
		else if( GUI.Button(new Rect(300 , 1000 , 100 , 100 ) , ">>" ))
		{
			editBoard.LoadAnswerInfoLevel (">>");
		}
		else if( GUI.Button(new Rect(500 , 1000 , 100 , 100 ) , "Play" ))
		{
			editBoard.PlayLevel();
		}

		// A new style is built on every OnGUI call and draws the current postfix in 100-point
		// white text.
		GUIStyle style = new GUIStyle();
		style.fontSize = 100; 
		style.normal.textColor = Color.white;
		GUI.Label(new Rect(0 , 900 , 100 , 100 ) , DataContainer<Data.Root>.GetPostfix() ,style );
	}	
}
