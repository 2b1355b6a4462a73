/*
 * Builds and runs a grid of pooled letter tiles for a word-puzzle level. SetInfo lays out the
 * tiles, fills in letters from groups of tile indices, links bonus tiles to partner tiles, then
 * builds the hint order and reapplies saved hints. CheckWord sorts a guessed word into one of the
 * CHECK_WORD results and reveals the tiles of a newly found answer. On special levels one tile
 * carries a special marker that moves after each reveal and pays coins when its word is found.
 * animationCount is changed by the static AnswerWord.OnAnimation hook and by the coin animation,
 * and GetBoardState reads it, so SetInfo must run before the other methods and Release returns the
 * tiles to the pool.
 */
using Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnswerBoard : BMRecycler
{
	/// <summary>
	/// Result of CheckWord; MULTIPLYRIGHT is returned for a word already found, whether it was an
	/// answer or an extra word.
	/// </summary>
	public enum CHECK_WORD
	{
		MULTIPLYRIGHT,
		WORD,
		EXTRAWORD,
		BONUS,
		NOTHING
	}

	/// <summary>
	/// One tile list per answer, in the order of answers, with the bonus word's tiles added last
	/// when there is one, so index i here matches answers[i].
	/// </summary>
	private List<List<AnswerWord>> answerIndexLists = new List<List<AnswerWord>>();

	/// <summary>
	/// Every grid tile in row-major order, so a tile's index is row * width + column, which is also
	/// its GameObject name.
	/// </summary>
	private List<AnswerWord> answerWordList = new List<AnswerWord>();

	private List<string> answers = new List<string>();

	private List<string> doneAnswers = new List<string>();

	/// <summary>
	/// Same list object as the level record's extraWords, so CheckWord's additions land directly in
	/// the record.
	/// </summary>
	private List<string> doneExtraWords;

	/// <summary>
	/// Tile indices in the order hints reveal them; curHintOrder marks the next candidate.
	/// </summary>
	private List<int> hintOrderList = new List<int>();

	/// <summary>
	/// Same list object as the record's hintIndex; tiles already hinted, which SetInfo shows again.
	/// </summary>
	private List<int> hintIndex;

	private bool isSpecialLevel;

	private bool hasBonusWord;

	/// <summary>
	/// Word index and position inside that word of the tile the special marker is moving to.
	/// </summary>
	private int curSpecialWordIndex = -1;

	private int curSpecialWordPositionIndex;

	private int curHintOrder;

	private int animationCount;

	private AnswerWord curSpecialWord;

	/// <summary>
	/// Called with 1 for each special tile in a revealed word; ShowWord invokes it without a null
	/// check.
	/// </summary>
	public Action<int> OnUpdateSpecialCount;

	public List<AnswerWord> AnswerWordList
	{
		get
		{
			return answerWordList;
		}
	}

	public bool IsSpecialLevel
	{
		get
		{
			return isSpecialLevel;
		}
	}

	public bool HasBonusWord
	{
		get
		{
			return hasBonusWord;
		}
	}

	public void SetInfo(Data.Level _data)
	{
		isSpecialLevel = _data.isSpecialLevel;
		// A cleared level is never treated as special when it is replayed.
		if (_data.record.isClear)
		{
			isSpecialLevel = false;
		}
		// Null lists are created and persisted so the aliases taken below are never null.
		if (_data.record.extraWords == null)
		{
			_data.record.extraWords = new List<string>();
			_data.SaveContext();
		}
		if (_data.record.hintIndex == null)
		{
			_data.record.hintIndex = new List<int>();
			_data.SaveContext();
		}
		doneExtraWords = _data.record.extraWords;
		hintIndex = _data.record.hintIndex;
		animationCount = 0;
		answers.Clear();
		answers.AddRange(_data.words);
		doneAnswers.Clear();
		answerWordList.Clear();
		hintOrderList.Clear();
		int column = 0;
		GameObject tileObj = null;
		AnswerWord answerWord = null;
		for (int i = 0; i < _data.width * _data.height; i++)
		{
			tileObj = BMPool.GetItem("AnswerWord", base.transform);
			column = i % _data.width;
			int row = i / _data.width;
			if (tileObj != null)
			{
				tileObj.name = i.ToString();
				answerWord = tileObj.GetComponent<AnswerWord>();
				// Centres the grid with 3.315 spacing: width 5 gives width/2 = 2, so columns 0..4
				// map to -2..2 steps; width 4 gives -2..1, and the half-step shift below makes it
				// -1.5..1.5. Y is negated so row 0 is at the top.
				float posX = (column - _data.width / 2) * 3.315f;
				float posY = -(row - _data.height / 2) * 3.315f;
				if (_data.width % 2 == 0)
				{
					posX += 1.6575f;
				}
				if (_data.height % 2 == 0)
				{
					posY -= 1.6575f;
				}
				tileObj.transform.localPosition = new Vector3(posX, posY, -1f);
				tileObj.transform.localScale = Vector3.one;
				tileObj.transform.eulerAngles = Vector3.zero;
			}
			if (answerWord != null)
			{
				// Static hook shared by all tiles; it is set only while null, and Release clears
				// it.
				if (AnswerWord.OnAnimation == null)
				{
					AnswerWord.OnAnimation = OnAnimationCount;
				}
				// Clears the tile so cells outside every word stay blank.
				answerWord.SetInfo(null);
				answerWordList.Add(answerWord);
			}
		}
		// Format is groups split by '/', each a comma list of tile indices; the k-th index of
		// group j receives letter k of visiblewords[j] and is shown at once.
		if (!string.IsNullOrEmpty(_data.visibleanswers))
		{
			string[] visibleGroups = _data.visibleanswers.Split('/');
			for (int j = 0; j < visibleGroups.Length; j++)
			{
				string[] tileIndices = visibleGroups[j].Split(',');
				for (int k = 0; k < tileIndices.Length; k++)
				{
					int tileIndex = int.Parse(tileIndices[k]);
					answerWordList[tileIndex].SetInfo(_data.visiblewords[j][k].ToString());
					answerWordList[tileIndex].ShowWord(true);
				}
			}
		}
		for (int l = 0; l < answerIndexLists.Count; l++)
		{
			answerIndexLists[l].Clear();
		}
		answerIndexLists.Clear();
		List<AnswerWord> wordTiles = null;
		// Group m supplies the tiles for words[m], so answerIndexLists keeps the same order as
		// answers; a tile used by two groups is set by each, and the later one wins.
		string[] answerGroups = _data.answers.Split('/');
		for (int m = 0; m < answerGroups.Length; m++)
		{
			string[] tileIndices = answerGroups[m].Split(',');
			wordTiles = new List<AnswerWord>();
			for (int n = 0; n < tileIndices.Length; n++)
			{
				int tileIndex = int.Parse(tileIndices[n]);
				answerWordList[tileIndex].SetInfo(_data.words[m][n].ToString());
				wordTiles.Add(answerWordList[tileIndex]);
			}
			answerIndexLists.Add(wordTiles);
		}
		// bonus[0] is the word, bonus[1] its tile indices and bonus[2] a link tile for each
		// letter; each pair points to the other, with true on the bonus side. Appending keeps the
		// bonus at the last index of both answers and answerIndexLists.
		if (_data.bonus != null)
		{
			hasBonusWord = true;
			string bonusWord = _data.bonus[0];
			string[] tileIndices = _data.bonus[1].Split(',');
			string[] linkIndices = _data.bonus[2].Split(',');
			answers.Add(bonusWord);
			wordTiles = new List<AnswerWord>();
			for (int i = 0; i < bonusWord.Length; i++)
			{
				int tileIndex = int.Parse(tileIndices[i]);
				int linkIndex = int.Parse(linkIndices[i]);
				answerWordList[tileIndex].SetInfo(bonusWord[i].ToString());
				answerWordList[tileIndex].SetLinkWord(answerWordList[linkIndex], true);
				answerWordList[linkIndex].SetLinkWord(answerWordList[tileIndex], false);
				wordTiles.Add(answerWordList[tileIndex]);
			}
			answerIndexLists.Add(wordTiles);
		}
		curSpecialWord = null;
		if (isSpecialLevel)
		{
			// The upper bound is exclusive; a position of -1 makes MoveSpecial search the chosen
			// word from its first tile.
			curSpecialWordIndex = UnityEngine.Random.Range(0, answerIndexLists.Count);
			curSpecialWordPositionIndex = -1;
			if (TutorialPopupHandler.IsTutorial && TutorialPopupHandler.TutorialName.Equals("Tutorial_3"))
			{
				curSpecialWordIndex = 3;
			}
			MoveSpecial();
		}
		// Needs answerIndexLists to be complete; saved hints are applied after the order is built.
		MakeHintOrderList();
		for (int i = 0; i < hintIndex.Count; i++)
		{
			answerWordList[hintIndex[i]].ShowHint();
		}
	}

	public void ChangeTheme()
	{
		for (int i = 0; i < answerWordList.Count; i++)
		{
			if (!string.IsNullOrEmpty(answerWordList[i].Word))
			{
				answerWordList[i].ChangeTheme();
			}
		}
	}

	public bool IsDoneWord(string word)
	{
		return doneAnswers.Contains(word);
	}

	public void ShowAll()
	{
		for (int i = 0; i < answerIndexLists.Count; i++)
		{
			for (int j = 0; j < answerIndexLists[i].Count; j++)
			{
				answerIndexLists[i][j].SetClearBg(true);
				answerIndexLists[i][j].ShowWord(false);
				answerIndexLists[i][j].SetSpecial(false);
			}
		}
	}

	public void FadeOut(float duration = 0.5f)
	{
		for (int i = 0; i < answerIndexLists.Count; i++)
		{
			for (int j = 0; j < answerIndexLists[i].Count; j++)
			{
				if (!answerIndexLists[i][j].PlayingAnimation)
				{
					answerIndexLists[i][j].FadeOut(duration);
				}
			}
		}
	}

	public void FadeIn(float duration = 0.5f)
	{
		for (int i = 0; i < answerIndexLists.Count; i++)
		{
			for (int j = 0; j < answerIndexLists[i].Count; j++)
			{
				if (!answerIndexLists[i][j].PlayingAnimation)
				{
					answerIndexLists[i][j].FadeIn(duration);
				}
			}
		}
	}

	/// <summary>
	/// The repeat checks run first so a found word is never revealed twice, and answers are checked
	/// before the vocabulary.
	/// </summary>
	public CHECK_WORD CheckWord(string word)
	{
		if (doneAnswers.Contains(word))
		{
			return CHECK_WORD.MULTIPLYRIGHT;
		}
		if (doneExtraWords.Contains(word))
		{
			return CHECK_WORD.MULTIPLYRIGHT;
		}
		if (answers.Contains(word))
		{
			doneAnswers.Add(word);
			int wordIndex = answers.IndexOf(word);
			ShowWord(wordIndex);
			// Runs after the word has been added to doneAnswers, so the new word is no longer a
			// push-hint candidate.
			FindPushHintWord();
			// The bonus is recognised only by its position, the last entry of answers.
			if (hasBonusWord && wordIndex == answers.Count - 1)
			{
				return CHECK_WORD.BONUS;
			}
			return CHECK_WORD.WORD;
		}
		if (SingletonMonoBehaviour<Vocabulary>.Instance.IsExtraWord(word))
		{
			doneExtraWords.Add(word);
			return CHECK_WORD.EXTRAWORD;
		}
		return CHECK_WORD.NOTHING;
	}

	/// <summary>
	/// The break leaves only the inner loop, but result stays false; returns true when every tile
	/// of every word is shown.
	/// </summary>
	public bool IsFinish()
	{
		bool result = true;
		for (int i = 0; i < answerIndexLists.Count; i++)
		{
			for (int j = 0; j < answerIndexLists[i].Count; j++)
			{
				if (!answerIndexLists[i][j].IsShow)
				{
					result = false;
					break;
				}
			}
		}
		return result;
	}

	public GameManager.GAME_STATE GetBoardState()
	{
		// Running animations win over both PLAY and CLEAR.
		if (animationCount > 0)
		{
			return GameManager.GAME_STATE.ANIMATION;
		}
		for (int i = 0; i < answerIndexLists.Count; i++)
		{
			for (int j = 0; j < answerIndexLists[i].Count; j++)
			{
				if (!answerIndexLists[i][j].IsShow)
				{
					return GameManager.GAME_STATE.PLAY;
				}
			}
		}
		return GameManager.GAME_STATE.CLEAR;
	}

	/// <summary>
	/// Skips tiles already shown or hinted and advances curHintOrder for each one; returns false
	/// once the order is used up. The tile is recorded in the record's hintIndex list, but this
	/// method does not save it.
	/// </summary>
	public bool ShowHintWord()
	{
		if (curHintOrder >= hintOrderList.Count)
		{
			return false;
		}
		int tileIndex = hintOrderList[curHintOrder];
		AnswerWord answerWord = answerWordList[tileIndex];
		while (answerWord.IsShow || answerWord.IsShowHint)
		{
			curHintOrder++;
			if (curHintOrder >= hintOrderList.Count)
			{
				return false;
			}
			tileIndex = hintOrderList[curHintOrder];
			answerWord = answerWordList[tileIndex];
		}
		if (!hintIndex.Contains(tileIndex))
		{
			hintIndex.Add(tileIndex);
		}
		answerWord.ShowHint();
		return true;
	}

	/// <summary>
	/// Stores one code per tile: 1 if shown, 2 if not shown but special, otherwise 0. The array is
	/// allocated only when it is null.
	/// </summary>
	public void SaveLevel()
	{
		if (DataContainer<Data.Root>.Data.gameData.record.levelSaveData == null)
		{
			DataContainer<Data.Root>.Data.gameData.record.levelSaveData = new int[answerWordList.Count];
		}
		for (int i = 0; i < answerWordList.Count; i++)
		{
			if (answerWordList[i].IsShow)
			{
				DataContainer<Data.Root>.Data.gameData.record.levelSaveData[i] = 1;
			}
			else if (answerWordList[i].IsSpecialWord)
			{
				DataContainer<Data.Root>.Data.gameData.record.levelSaveData[i] = 2;
			}
			else
			{
				DataContainer<Data.Root>.Data.gameData.record.levelSaveData[i] = 0;
			}
		}
		DataContainer<Data.Root>.Data.gameData.SaveContext();
	}

	public void LoadLevel()
	{
		// Saved indices address answerWordList, so this must run after SetInfo has built the same
		// grid; code 2 moves the special marker to that tile.
		if (DataContainer<Data.Root>.Data.gameData.record.levelSaveData != null)
		{
			for (int i = 0; i < DataContainer<Data.Root>.Data.gameData.record.levelSaveData.Length; i++)
			{
				if (DataContainer<Data.Root>.Data.gameData.record.levelSaveData[i] == 1)
				{
					answerWordList[i].ShowWord(false);
				}
				else if (DataContainer<Data.Root>.Data.gameData.record.levelSaveData[i] == 2)
				{
					if (curSpecialWord != null)
					{
						curSpecialWord.SetSpecial(false);
					}
					answerWordList[i].SetSpecial(true);
					curSpecialWord = answerWordList[i];
				}
			}
		}
		// Rebuild doneAnswers from fully shown words so CheckWord reports repeats after a restore.
		// The word is built from tile letters, so it equals the answer string.
		for (int j = 0; j < answerIndexLists.Count; j++)
		{
			string word = string.Empty;
			bool isShown = true;
			for (int k = 0; k < answerIndexLists[j].Count; k++)
			{
				if (!answerIndexLists[j][k].IsShow)
				{
					isShown = false;
					break;
				}
				word = string.Format("{0}{1}", word, answerIndexLists[j][k].Word);
			}
			if (isShown)
			{
				doneAnswers.Add(word);
			}
		}
	}

	/// <summary>
	/// Picks the shortest answer not yet found, the bonus included; the strict &gt; keeps the
	/// earliest answer among equal lengths, and the value is empty once all are found.
	/// </summary>
	public void FindPushHintWord()
	{
		string hintWord = string.Empty;
		for (int i = 0; i < answers.Count; i++)
		{
			if (!doneAnswers.Contains(answers[i]))
			{
				if (string.IsNullOrEmpty(hintWord))
				{
					hintWord = answers[i];
				}
				else if (hintWord.Length > answers[i].Length)
				{
					hintWord = answers[i];
				}
			}
		}
		PlayerPrefs.SetString("PUSH_HINT", hintWord);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Sorts the non-bonus words by length and then by character code, puts words whose first tile
	/// is in no other word ahead of the rest, and interleaves by position. With ordered words A
	/// (tiles 4,5) and B (tiles 1,2,3) the order is 4,1,5,2,3. hintOrderList itself is cleared by
	/// SetInfo, not here.
	/// </summary>
	private void MakeHintOrderList()
	{
		curHintOrder = 0;
		List<string> sortedWords = new List<string>();
		sortedWords.AddRange(answers.ToArray());
		if (hasBonusWord)
		{
			sortedWords.RemoveAt(sortedWords.Count - 1);
		}
		sortedWords.Sort(delegate(string c1, string c2)
		{
			if (c1.Length > c2.Length)
			{
				return 1;
			}
			if (c1.Length < c2.Length)
			{
				return -1;
			}
			if (c1.Length == c2.Length)
			{
				for (int k = 0; k < c1.Length; k++)
				{
					if (!c1[k].Equals(c2[k]))
					{
						if (c1[k] > c2[k])
						{
							return 1;
						}
						return -1;
					}
				}
			}
			return 0;
		});
		List<int> wordOrder = new List<int>();
		for (int i = 0; i < sortedWords.Count; i++)
		{
			int wordIndex = answers.IndexOf(sortedWords[i]);
			bool isShared = false;
			for (int j = 0; j < answerIndexLists.Count; j++)
			{
				// Only the first tile is tested for sharing with another word.
				if (wordIndex != j && answerIndexLists[j].Contains(answerIndexLists[wordIndex][0]))
				{
					isShared = true;
					break;
				}
			}
			if (!isShared)
			{
				wordOrder.Add(wordIndex);
			}
		}
		for (int k = 0; k < sortedWords.Count; k++)
		{
			int wordIndex = answers.IndexOf(sortedWords[k]);
			if (!wordOrder.Contains(wordIndex))
			{
				wordOrder.Add(wordIndex);
			}
		}
		// Longest tile list, the bonus list included, which bounds the position loop below.
		int maxLength = 0;
		for (int l = 0; l < answerIndexLists.Count; l++)
		{
			maxLength = maxLength < answerIndexLists[l].Count ? answerIndexLists[l].Count : maxLength;
		}
		for (int m = 0; m < maxLength; m++)
		{
			for (int n = 0; n < wordOrder.Count; n++)
			{
				int wordIndex = wordOrder[n];
				if (answerIndexLists[wordIndex].Count > m)
				{
					int tileIndex = answerWordList.IndexOf(answerIndexLists[wordIndex][m]);
					if (!hintOrderList.Contains(tileIndex))
					{
						hintOrderList.Add(tileIndex);
					}
				}
			}
		}
		// Bonus tiles are always hinted after all regular tiles.
		if (!hasBonusWord)
		{
			return;
		}
		for (int i = 0; i < answerIndexLists[answerIndexLists.Count - 1].Count; i++)
		{
			int tileIndex = answerWordList.IndexOf(answerIndexLists[answerIndexLists.Count - 1][i]);
			if (!hintOrderList.Contains(tileIndex))
			{
				hintOrderList.Add(tileIndex);
			}
		}
	}

	/// <summary>
	/// Clears the marker, then counts up one animation so GetBoardState reports ANIMATION until the
	/// coin callback adds 5 coins, places a new marker and counts down. With no marker it only
	/// places one.
	/// </summary>
	private void GetSpecialCoin()
	{
		if (!isSpecialLevel)
		{
			return;
		}
		if (curSpecialWord == null)
		{
			RandomMoveSpecial();
			return;
		}
		Vector3 screenPos = Scene.PopupCamera.WorldToScreenPoint(curSpecialWord.MyTransform.position);
		curSpecialWord.SetSpecial(false);
		curSpecialWord = null;
		OnAnimationCount(1);
		PlayOverlayHandler.CoinAnimation(screenPos, delegate
		{
			PlayOverlayHandler.OnUpdateCoin(5, "ButterFly");
			RandomMoveSpecial();
			OnAnimationCount(-1);
		}, 1);
	}

	private void RandomMoveSpecial()
	{
		if (!isSpecialLevel)
		{
			return;
		}
		// A tile used by two words appears twice in this list, which doubles its chance of being
		// picked.
		List<AnswerWord> unfoundTiles = FindNotFindWord();
		if (unfoundTiles.Count <= 0)
		{
			if (curSpecialWord != null)
			{
				curSpecialWord.SetSpecial(false);
			}
			return;
		}
		int index = UnityEngine.Random.Range(0, unfoundTiles.Count);
		// The first word containing the picked tile decides the word and position indices.
		for (int i = 0; i < answerIndexLists.Count; i++)
		{
			if (answerIndexLists[i].Contains(unfoundTiles[index]))
			{
				curSpecialWordIndex = i;
				curSpecialWordPositionIndex = answerIndexLists[i].IndexOf(unfoundTiles[index]);
				break;
			}
		}
		// An existing marker flies to the target, offset by (0.35, 0.3) when the target shows a
		// hint, and the target becomes special only when the flight ends.
		if (curSpecialWord != null)
		{
			Vector3 position = answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex].MyTransform.position;
			if (answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex].IsShowHint)
			{
				position.x += 0.35f;
				position.y += 0.3f;
			}
			curSpecialWord.ButterFlyMoveAnimation(position, delegate
			{
				answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex].SetSpecial(true);
				curSpecialWord = answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex];
			});
		}
		else
		{
			answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex].SetSpecial(true);
			curSpecialWord = answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex];
		}
	}

	/// <summary>
	/// Advances to the next eligible tile after the current position in the same word. Otherwise it
	/// continues in another word that crosses at the current tile, searching from just past the
	/// crossing, and falls back to a random tile. Example: if word 2 has nothing eligible after
	/// position 3, and word 5 holds that tile at position 1, the search continues in word 5 from
	/// position 2.
	/// </summary>
	private void MoveSpecial()
	{
		if (!isSpecialLevel)
		{
			return;
		}
		int nextPosition = FindNextSpecialPosition(curSpecialWordIndex, curSpecialWordPositionIndex + 1);
		if (nextPosition < 0)
		{
			for (int i = 0; i < answerIndexLists.Count; i++)
			{
				if (answerIndexLists[i].Contains(answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex]) && i != curSpecialWordIndex)
				{
					int startIdx = answerIndexLists[i].IndexOf(answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex]) + 1;
					nextPosition = FindNextSpecialPosition(i, startIdx);
					if (nextPosition >= 0)
					{
						curSpecialWordIndex = i;
						break;
					}
				}
			}
		}
		if (nextPosition < 0)
		{
			RandomMoveSpecial();
			return;
		}
		curSpecialWordPositionIndex = nextPosition;
		if (curSpecialWord != null)
		{
			Vector3 position = answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex].MyTransform.position;
			if (answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex].IsShowHint)
			{
				position.x += 0.35f;
				position.y += 0.3f;
			}
			curSpecialWord.ButterFlyMoveAnimation(position, delegate
			{
				answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex].SetSpecial(true);
				curSpecialWord = answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex];
			});
		}
		else
		{
			answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex].SetSpecial(true);
			curSpecialWord = answerIndexLists[curSpecialWordIndex][curSpecialWordPositionIndex];
		}
	}

	/// <summary>
	/// A tile is eligible when it is not shown and has no linked tile that is shown; the same rule
	/// is used in FindNextSpecialPosition.
	/// </summary>
	private List<AnswerWord> FindNotFindWord()
	{
		List<AnswerWord> unfoundTiles = new List<AnswerWord>();
		for (int i = 0; i < answerIndexLists.Count; i++)
		{
			for (int j = 0; j < answerIndexLists[i].Count; j++)
			{
				if (!answerIndexLists[i][j].IsShow && (answerIndexLists[i][j].LinkWord == null || !answerIndexLists[i][j].LinkWord.IsShow))
				{
					unfoundTiles.Add(answerIndexLists[i][j]);
				}
			}
		}
		return unfoundTiles;
	}

	private int FindNextSpecialPosition(int wordIndex, int startIdx = 0)
	{
		for (int i = startIdx; i < answerIndexLists[wordIndex].Count; i++)
		{
			if (!answerIndexLists[wordIndex][i].IsShow && (answerIndexLists[wordIndex][i].LinkWord == null || !answerIndexLists[wordIndex][i].LinkWord.IsShow))
			{
				return i;
			}
		}
		return -1;
	}

	private void ShowWord(int _index)
	{
		bool hasSpecialWord = false;
		for (int i = 0; i < answerIndexLists[_index].Count; i++)
		{
			if (answerIndexLists[_index][i].IsSpecialWord)
			{
				hasSpecialWord = true;
				OnUpdateSpecialCount(1);
			}
			bool _isBonus = false;
			if (hasBonusWord && _index == answerIndexLists.Count - 1)
			{
				_isBonus = true;
			}
			// CheckWord has already added this word to doneAnswers, so _isEnd becomes true on the
			// last answer.
			bool _isEnd = doneAnswers.Count >= answers.Count;
			answerIndexLists[_index][i].ShowWordWithAnimation(i, _isEnd, _isBonus);
		}
		// A found special tile pays out; otherwise the marker moves on along its word.
		if (hasSpecialWord)
		{
			GetSpecialCoin();
		}
		else
		{
			MoveSpecial();
		}
	}

	private void OnAnimationCount(int _count)
	{
		// Signed delta; callbacks pass +1 when an animation starts and -1 when it ends.
		animationCount += _count;
	}

	/// <summary>
	/// Clears the static hook so pooled tiles stop reporting to this board, returns every tile to
	/// the pool and resets the per-level state.
	/// </summary>
	public override void Release()
	{
		AnswerWord.OnAnimation = null;
		for (int i = 0; i < answerWordList.Count; i++)
		{
			BMPool.Abandon(answerWordList[i].gameObject);
		}
		for (int j = 0; j < answerIndexLists.Count; j++)
		{
			answerIndexLists[j].Clear();
		}
		answerIndexLists.Clear();
		answerWordList.Clear();
		answers.Clear();
		doneAnswers.Clear();
		hintOrderList.Clear();
		isSpecialLevel = false;
		hasBonusWord = false;
		base.Release();
	}
}
