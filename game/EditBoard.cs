/*
 * Runs a Unity editor for word-grid levels. It lays words on a square grid of EditBoardPiece cells
 * in one of three ways: by randomly chaining words that cross at a shared letter, by stacking them
 * row by row, or by rebuilding a saved level. Each placed word is a BoardData holding its
 * direction, its text and the flat cell index (y * boardWidth + x) of every letter, and it is
 * shown by an EditWord kept in wordsList in placement order. Selected words can be moved or
 * rotated, letter tiles form a circular spelling wheel, and clicked cells build a bonus word.
 * SaveLevel crops the grid to the words' bounding box and writes JSON named by LevelID, LoadLevel
 * reads it back, and MakePackage merges the numbered level files into one pack file. InitBoard
 * must run before any placement, because it rebuilds boardPieces and empties wordsList,
 * spellingList and bonusList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JsonFx.Json;

public class EditBoard : MonoBehaviour
{
    /// <summary>
    /// Records one placed word: its direction, its text and, in letter order, the flat cell index
    /// each letter occupies. Indexs[0] is the first letter's cell, which anchors the EditWord and
    /// serves as the origin for moves and rotations. SetData does not fill Indexs; SetWord(Point,
    /// BoardData) appends them.
    /// </summary>
    public class BoardData
    {
        private List<int> indexs;

        public List<int> Indexs
        {
            get { return indexs; }
        }

        private DIRECTION dir;
        private string word;

        public BoardData()
        {
            if(null == indexs)
                indexs = new List<int>();

            dir = DIRECTION.NONE;
        }
        ~BoardData()
        {
            if (null != indexs)
            {
                indexs.Clear();
                indexs = null;
            }
        }

        public void SetData(DIRECTION _dir, string _word)
        {
            dir = _dir;
            word = _word;
        }

        public void AddIndex(int _index)
        {
            indexs.Add(_index);
        }

        public string Word { get { return word; } } 
        public DIRECTION Dir { get { return dir; } }
    }

    /// <summary>
    /// NONE is -1, so HORIZONTAL is 0 and VERTICAL is 1. GetDir depends on this when it casts
    /// Random.Range(0, 2), which returns 0 or 1, straight to the enum.
    /// </summary>
    public enum DIRECTION { NONE = -1, HORIZONTAL, VERTICAL, COUNT }

	/// <summary>
	/// The word colours are picked by placement order as colors[n % colors.Length]. There are 15
	/// entries, so the 16th word placed gets colors[0] again.
	/// </summary>
	Color[] colors = new Color[] {
		Color.black, Color.blue, Color.cyan, Color.gray, Color.green, Color.magenta, Color.red, Color.yellow,
		Color.red, Color.magenta, Color.green, Color.gray, Color.cyan, Color.blue, Color.black	};

    /// <summary>
    /// Sets the side length of the square editing grid. Both GenerateBoard overloads copy it into
    /// boardWidth and boardHeight, so with 15 there are 225 cells, indexed 0..224 as y * 15 + x.
    /// </summary>
    public int BOARD = 15;

    private int boardWidth = 8;
    private int boardHeight = 8;

    [SerializeField]
    private Transform wordsParent;

    [SerializeField]
    private Transform spellingParent;

    [SerializeField]
    private List<string> words = new List<string>();

    [SerializeField]
    private List<char> spellingList = new List<char>();

    [SerializeField]
    private tk2dTextMesh bonusWord;

    [SerializeField]
    private string LevelWords;

    [SerializeField]
    private bool isSpecialLevel;

    /// <summary>
    /// Holds the words picked up for moving. Their letters are rolled back off the cells while they
    /// are selected, and written back on cancel or after a successful move.
    /// </summary>
    private List<EditWord> selectedWordList = new List<EditWord>();
    private List<EditBoardPiece> boardPieces;
    private List<EditWord> wordsList;
    private List<EditSpelling> editSpellingList;

    /// <summary>
    /// Holds the cells clicked for the bonus word, in click order. Their letters joined in that
    /// order make bonusWord.text.
    /// </summary>
    private List<EditBoardPiece> bonusList = new List<EditBoardPiece>();

    private Transform myTransform;

    public int LevelID;
    private bool hasBonusWord;

    /// <summary>
    /// Marks that one tile of the spelling wheel has been clicked; firstEs is that tile, waiting
    /// for a second click to swap with.
    /// </summary>
    private bool isFirstItem;
    private EditSpelling firstEs;

    private AnswerInfo answerInfo;

    /// <summary>
    /// Answers.txt is read at startup. StreamReader throws if the file is missing.
    /// </summary>
    private void Awake()
    {
        myTransform = transform;
        LoadAnswerInfo();
    }

    /// <summary>
    /// Rebuilds a random crossing layout for the current words under the same LevelID. If LevelID
    /// is 0 or less, GenerateBoard picks the next free level number instead.
    /// </summary>
    public void ChangeBoard()
    {
        int id = LevelID;
        GenerateBoard(false, id);
    }

    /// <summary>
    /// Replaces words with the comma-separated parts of LevelWords. Spaces are kept, so "CAT, DOG"
    /// gives "CAT" and " DOG", and an empty string gives one empty word.
    /// </summary>
    public void SplitWord()
    {
        string[] splitWords = LevelWords.Split(',');
        words.Clear();
        words.AddRange(splitWords);
    }

    /// <summary>
    /// When isNew is false, this tries random crossing layouts. Each attempt places one starter
    /// word at (0,0), then works back from the newest placed word, looking for a remaining word
    /// whose first letter equals one of that word's letters and that fits perpendicular from that
    /// cell. The attempt succeeds once every word is placed. After 100 attempts, or once every word
    /// has been tried as the starter, it falls back to MakeNewBoard. Either way the spelling wheel
    /// is then rebuilt from the placed words.
    /// </summary>
    public void GenerateBoard(bool isNew, int _id = 0)
    {
        int maxLength = 0;
        for (int i = 0; i < words.Count; i++)
        {
            maxLength = maxLength > words[i].Length ? maxLength : words[i].Length;
        }

        boardWidth = boardHeight = BOARD;
        // An id of 0 or less takes the first level number that has no saved file.
        if (_id <= 0)
            LevelID = GetNextLevelIndex();
        else
            LevelID = _id;

        List<string> exceptWords = new List<string>();
        List<BoardData> boardDatas = new List<BoardData>();

        int index = 0;
        string curString = null;
        DIRECTION curDir = DIRECTION.NONE;
        Point startPos = Point.Empty;

        bool isSuccess = false;
        int loopCount = 0;

        if (!isNew)
        {
            while (!isSuccess)
            {
                loopCount++;
                // Every attempt starts from an empty grid, dropping the cells and EditWords of the
                // attempt before.
                InitBoard();

                List<string> tempWords = new List<string>(words);

                boardDatas.Clear();

                // exceptWords keeps every starter already tried, so each attempt begins with a
                // different word.
                index = GetWordIndex(tempWords, exceptWords.ToArray());
                // Every word has been tried first and none gave a crossing layout.
                if (index < 0)
                {
                    MakeNewBoard();
                    break;
                }
                curString = tempWords[index];
                exceptWords.Add(curString);

                // On the first attempt curDir is NONE, so the starter's direction is random. On
                // later attempts the starter goes opposite to the direction last computed in the
                // attempt before.
                curDir = GetDir(curDir);
                // The starter goes at cell (0,0) with no CanReplace check.
                startPos = Point.Empty;

                BoardData data = new BoardData();
                data.SetData(curDir, curString);
                SetWord(startPos, data);
                boardDatas.Add(data);

                // Make with color
                MakeEditWord(colors[(boardDatas.Count - 1) % colors.Length], boardDatas[boardDatas.Count - 1].Indexs[0], data);
                tempWords.RemoveAt(index);

                bool hasPass = false;
                // bd indexes the placed word whose letters are being scanned, starting at the
                // newest one.
                int bd = boardDatas.Count - 1;
                while (bd >= 0)
                {
                    hasPass = false;
                    BoardData curData = boardDatas[bd];
                    for (int i = 0; i < curData.Word.Length; i++)
                    {
                        for (int j = 0; j < tempWords.Count; j++)
                        {
                            // Only the first letter of a remaining word is compared, so a new word
                            // always starts on the shared cell. Example on a 15-wide grid: with
                            // "CAT" horizontal from (0,0) and "TOP" remaining, the T at index 2 is
                            // cell 2, so TOP is tried vertically from (2,0) over cells 2, 17 and
                            // 32.
                            if (tempWords[j][0].Equals(curData.Word[i]))
                            {
                                int pos = curData.Indexs[i];
                                curDir = GetDir(curData.Dir);
                                // Turns the flat index back into a column and row: cell 47 on a
                                // 15-wide grid is (47 % 15, 47 / 15) = (2, 3).
                                startPos = new Point(pos % boardWidth, pos / boardWidth);

                                if (CanReplace(tempWords[j], startPos, curDir))
                                {
                                    data = new BoardData();
                                    data.SetData(curDir, tempWords[j]);
                                    SetWord(startPos, data);
                                    boardDatas.Add(data);

                                    // Make with color
                                    MakeEditWord(colors[(boardDatas.Count - 1) % colors.Length], boardDatas[boardDatas.Count - 1].Indexs[0], data);

                                    tempWords.RemoveAt(j);
                                    hasPass = true;
                                    break;
                                }
                            }
                        }
                        // After a placement the scan restarts from the newest word, so the layout
                        // grows from what was just added. Only when a word offers no fit does bd
                        // step back to older words; if it goes below 0, the attempt has failed.
                        if (hasPass)
                        {
                            bd = boardDatas.Count - 1;
                            break;
                        }
                    }
                    if (!hasPass)
                        bd--;
                    // Success is counted by placements, compared with words.Count.
                    if (boardDatas.Count >= words.Count)
                    {
                        isSuccess = true;
                        break;
                    }
                }

                // Setting isSuccess ends the outer loop after the fallback layout is built.
                if (loopCount >= 100)
                {
                    isSuccess = true;
                    MakeNewBoard();
                }
            }
        }
        else
        {
            MakeNewBoard();
        }

        // Passing null makes MakeSpelling derive the letters from the EditWords just placed.
        MakeSpelling(null);
    }

    /// <summary>
    /// Builds a layout with no crossings. Word i goes horizontally on row i % boardWidth, starting
    /// at the first cell from the left whose Word is empty. With 15 rows, words 0 and 15 share row
    /// 0, and word 15 starts at the first empty cell on that row.
    /// </summary>
    private void MakeNewBoard()
    {
        InitBoard();
        BoardData tempData = null;

        for (int i = 0; i < words.Count; i++)
        {
            tempData = new BoardData();

            int startPosX = 0;
            int posY = i % boardWidth;
            int pos = 0;
            for (startPosX = 0; startPosX < boardWidth; startPosX++)
            {
                pos = posY * boardWidth + startPosX;
                if (string.IsNullOrEmpty(boardPieces[pos].Word))
                {
                    break;
                }
            }

            // pos, the start cell found by the scan, is also where the EditWord is anchored.
            tempData.SetData(DIRECTION.HORIZONTAL, words[i]);
            SetWord(new Point(startPosX, posY), tempData);

            // Make with color
            MakeEditWord(colors[i % colors.Length], pos, tempData);
        }
    }

    /// <summary>
    /// Rebuilds a saved level. answers holds one group per word separated by '/', each group a
    /// comma list of that word's cells indexed in a stageWidth-wide grid. Only a group's first two
    /// indexes are read: the first gives the start cell, and whether the second is on the same row
    /// gives the direction. So every group needs at least two indexes. Words keep their saved (x,
    /// y) on the larger BOARD grid. Visible words and the bonus word are restored the same way and
    /// flagged on their EditWords.
    /// </summary>
    public void GenerateBoard(Data.Level data)
    {
        isSpecialLevel = data.isSpecialLevel;

        words.Clear();

        int stageWidth = data.width;
        int stageHeight = data.height;
        string[] startWords = data.words.Clone() as string[];
        // words ends up holding the regular words followed by the visible words.
        words.AddRange(startWords);
        string[] visibleWords = null;
        if (null != data.visiblewords)
        {
            visibleWords = data.visiblewords.Clone() as string[];
            words.AddRange(visibleWords);
        }
        string answers = data.answers.Clone() as string;
        string visibleAnswers = null;
        if (null != data.visiblewords)
        {
            visibleAnswers = data.visibleanswers.Clone() as string;
        }

        
        // make board
        int maxLength = 0;
        for (int i = 0; i < words.Count; i++)
        {
            maxLength = maxLength > words[i].Length ? maxLength : words[i].Length;
        }

        boardWidth = boardHeight = BOARD;

        InitBoard();

        // The wheel is restored in its saved order. InitBoard has just cleared spellingList, so
        // nothing older is mixed in.
        spellingList.AddRange(data.spellings); 
        MakeSpelling(spellingList);

        string[] splitStr = answers.Split('/');
        for (int a = 0; a < splitStr.Length; a++)
        {
            string[] splitSS = splitStr[a].Split(',');

            int start = int.Parse(splitSS[0]);

            int startPosX = start % stageWidth;
            int startPosY = start / stageWidth;

            // stageWidth * (boardWidth / stageWidth) + boardWidth % stageWidth always equals
            // boardWidth by integer division, so this is startPosY * boardWidth + startPosX.
            // Example with stageWidth 5 and BOARD 15: saved index 7 is (2,1), which becomes 1 * 15
            // + 2 = 17. A stageWidth of 0 throws DivideByZeroException one step earlier, at start
            // % stageWidth.
            start = startPosY * (stageWidth * (boardWidth / stageWidth) + boardWidth % stageWidth) + startPosX;

            BoardData curData = null;
            DIRECTION curDir = DIRECTION.NONE;

            int end = int.Parse(splitSS[1]);
            int endPosY = end / stageWidth;

            curData = new BoardData();

            if (startPosY == endPosY)
                curDir = DIRECTION.HORIZONTAL;
            else
                curDir = DIRECTION.VERTICAL;

            // The a-th answer group is paired with the a-th word, so answers and words must be in
            // the same order, and answers must not have more groups than there are words.
            curData.SetData(curDir, startWords[a]);
            SetWord(new Point(startPosX, startPosY), curData);

            // Make with color
            MakeEditWord(colors[a % colors.Length], start, curData);
        }

        if (null != data.visiblewords)
        {
            splitStr = visibleAnswers.Split('/');
            for (int a = 0; a < splitStr.Length; a++)
            {
                string[] splitSS = splitStr[a].Split(',');

                int start = int.Parse(splitSS[0]);

                int startPosX = start % stageWidth;
                int startPosY = start / stageWidth;

                start = startPosY * (stageWidth * (boardWidth / stageWidth) + boardWidth % stageWidth) + startPosX;

                BoardData curData = null;
                DIRECTION curDir = DIRECTION.NONE;

                int end = int.Parse(splitSS[1]);
                int endPoSY = end / stageWidth;
                curData = new BoardData();

                if (startPosY == endPoSY)
                    curDir = DIRECTION.HORIZONTAL;
                else
                    curDir = DIRECTION.VERTICAL;

                curData.SetData(curDir, visibleWords[a]);
                SetWord(new Point(startPosX, startPosY), curData);

                // Make with color
                MakeEditWord(colors[a % colors.Length], start, curData);

                // The flag goes on the EditWord that MakeEditWord has just appended.
                wordsList[wordsList.Count - 1].IsVisibleWord = true;
            }
        }

        // bonus holds the word text, then its cell list, then the clicked cell list. Its EditWord
        // is appended last, and MakeBonusWord, RemoveBonusWord and SaveLevel find it as the last
        // wordsList entry whenever hasBonusWord is set.
        if (null != data.bonus)
        {
            this.bonusWord.text = data.bonus[0];
            string[] bonusEW = data.bonus[1].Split(',');
            string[] bonusPos = data.bonus[2].Split(',');

            int start = int.Parse(bonusEW[0]);

            int startPosX = start % stageWidth;
            int startPosY = start / stageWidth;

            start = startPosY * (stageWidth * (boardWidth / stageWidth) + boardWidth % stageWidth) + startPosX;

            BoardData bd = null;
            DIRECTION dir = DIRECTION.NONE;

            int end = int.Parse(bonusEW[1]);
            int endPosY = end / stageWidth;

            bd = new BoardData();

            if (startPosY == endPosY)
                dir = DIRECTION.HORIZONTAL;
            else
                dir = DIRECTION.VERTICAL;

            bd.SetData(dir, this.bonusWord.text);
            SetWord(new Point(startPosX, startPosY), bd);

            // Make with color
            MakeEditWord(new Color(0.98f, 0.5f, 0.44f), start, bd);

            wordsList[wordsList.Count - 1].IsBonusWord = true;
            hasBonusWord = true;

            for (int i = 0; i < bonusPos.Length; i++)
            {
                start = int.Parse(bonusPos[i]);

                startPosX = start % stageWidth;
                startPosY = start / stageWidth;

                start = startPosY * (stageWidth * (boardWidth / stageWidth) + boardWidth % stageWidth) + startPosX;

                // The clicked cells come back in saved order, which keeps the bonus text order
                // that OnSelectBonusWord builds.
                bonusList.Add(boardPieces[start]);
            }
        }
    }

    /// <summary>
    /// Returns the _words index of a random word that is not in excepts, or -1 when none is left.
    /// List.Remove drops only the first match, so if "SUN" appears twice and excepts holds it once,
    /// one copy remains a candidate. IndexOf then returns the first occurrence's index.
    /// Random.Range with int bounds excludes the upper bound.
    /// </summary>
    private int GetWordIndex(List<string> _words, string[] excepts)
    {
        int index = -1;

        List<string> candidates = new List<string>(_words);
        if (null != excepts)
        {
            for (int i = 0; i < excepts.Length; i++)
            {
                candidates.Remove(excepts[i]);
            }
        }
        if (candidates.Count <= 0)
            return -1;

        index = _words.IndexOf(candidates[UnityEngine.Random.Range(0, candidates.Count)]);

        return index;
    }

    /// <summary>
    /// Calls EditBoardPiece.Rollback on each cell the word occupies. Selecting, rotating and
    /// removing a word go through this.
    /// </summary>
    private void Rollback(BoardData _data)
    {
        for (int i = 0; i < _data.Indexs.Count; i++)
        {
            boardPieces[_data.Indexs[i]].Rollback();
        }
    }

    /// <summary>
    /// Checks the word's cells one letter at a time and returns false at the first cell that is off
    /// the grid or that EditBoardPiece.CanUse rejects. Bounds are tested against boardWidth alone,
    /// which works because the grid is square. With DIRECTION.NONE neither branch runs, so every
    /// letter is tested against cell 0.
    /// </summary>
    private bool CanReplace(string curString, Point startPos, DIRECTION dir)
    {
        int pos = 0;

        for (int i = 0; i < curString.Length; i++)
        {
            int posX = startPos.x;
            int posY = startPos.y;
            if (dir == DIRECTION.VERTICAL)
            {
                posY = startPos.y + i;

                if (posY < 0 || posY >= boardWidth)
                    return false;

                pos = startPos.x + posY * boardWidth;
            }
            else if (dir == DIRECTION.HORIZONTAL)
            {
                posX = startPos.x + i;

                if(posX < 0 || posX >= boardWidth || startPos.y >= boardWidth)
                    return false;

                pos = posX + startPos.y * boardWidth;
            }

            if (!boardPieces[pos].CanUse(curString[i].ToString()))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the letters back into cells already recorded in Indexs, without recomputing
    /// positions. Used when a selected word is put back where it was.
    /// </summary>
    private void SetWord(BoardData _data)
    {
        for (int i = 0; i < _data.Word.Length; i++)
        {
            boardPieces[_data.Indexs[i]].SetText(_data.Word[i].ToString());
        }
    }

    /// <summary>
    /// Computes each letter's cell from the start point and direction, and appends it to
    /// data.Indexs. A BoardData must therefore be passed only once, which is why moves and
    /// rotations build a new one. Example: vertical "DOG" at (4,2) on a 15-wide grid gets cells 34,
    /// 49 and 64. With setText false the cells are recorded but no letters are written.
    /// </summary>
    private void SetWord(Point startPos, BoardData data, bool setText = true)
    {
        int pos = 0;

        for (int i = 0; i < data.Word.Length; i++)
        {
            int posX = startPos.x;
            int posY = startPos.y;
            if (data.Dir == DIRECTION.VERTICAL)
            {
                posY = startPos.y + i;
                pos = startPos.x + posY * boardWidth;
            }
            else if (data.Dir == DIRECTION.HORIZONTAL)
            {
                posX = startPos.x + i;
                pos = posX + startPos.y * boardWidth;
            }
            if (setText)
                boardPieces[pos].SetText(data.Word[i].ToString());

            data.AddIndex(pos);
        }
    }

    /// <summary>
    /// Takes an EditWord from BMPool under wordsParent, binds the data and colour, and places it on
    /// the first cell's world position with its local z reset to 0. Appending to wordsList keeps
    /// placement order, which the visible-word and bonus flags depend on.
    /// </summary>
    private void MakeEditWord(Color _color, int firstIndex, BoardData _data)
    {
        EditWord ew = BMPool.GetItem<EditWord>("EditWord", wordsParent);
        ew.Init();
        ew.SetInfo(_data);
        ew.SetColor(_color);

        ew.gameObject.transform.position = boardPieces[firstIndex].transform.position;
        ew.gameObject.transform.localPosition = new Vector3(ew.gameObject.transform.localPosition.x, ew.gameObject.transform.localPosition.y, 0.0f);
        ew.gameObject.transform.localScale = Vector3.one;
        wordsList.Add(ew);
    }

    /// <summary>
    /// Returns every current cell and EditWord to BMPool, clears the lists and the bonus state,
    /// then creates boardWidth * boardHeight cells. Cells are centred at 3 units apart with y
    /// flipped so row 0 is at the top. With BOARD 15, boardWidth / 2 is 7, so (0,0) sits at (-21,
    /// 21, -1) and (14,14) at (21, -21, -1).
    /// </summary>
    private void InitBoard()
    {
        if (null == boardPieces)
        {
            boardPieces = new List<EditBoardPiece>();
        }
        if (null == wordsList)
        {
            wordsList = new List<EditWord>();
        }
        for (int i = 0; i < boardPieces.Count; i++)
        {
            BMPool.Abandon(boardPieces[i].gameObject);
        }
        for (int i = 0; i < wordsList.Count; i++)
        {
            BMPool.Abandon(wordsList[i].gameObject);
        }

        boardPieces.Clear();
        wordsList.Clear();

        // Because spellingList is cleared here, callers that load spellings must add them after
        // this runs, as GenerateBoard(Data.Level) does.
        spellingList.Clear();

        if(null != bonusList)
            bonusList.Clear();

        hasBonusWord = false;
        bonusWord.text = string.Empty;
        GameObject go = null;
        EditBoardPiece bp = null;

        float size = 3;
        for (int i = 0; i < boardWidth * boardHeight; i++)
        {
            int cellX = i % boardWidth;
            int cellY = i / boardWidth;

            go = BMPool.GetItem("EditBoardPiece", myTransform);
            if (go != null)
            {
                go.name = string.Format("{0},{1}", cellX, cellY);
                bp = go.GetComponent<EditBoardPiece>();

                go.transform.localPosition = new Vector3((cellX - boardWidth / 2) * size, -(cellY - boardHeight / 2) * size, -1);
                go.transform.localScale = Vector3.one;
                go.transform.eulerAngles = Vector3.zero;
            }
            if (null != bp)
            {
                bp.SetInfo(new Point(cellX, cellY));
                bp.UseCollider(true);
            }
            boardPieces.Add(bp);
        }
    }

    /// <summary>
    /// Flips HORIZONTAL and VERTICAL; for NONE or any other value it returns one of the two at
    /// random.
    /// </summary>
    private DIRECTION GetDir(DIRECTION _curDir = DIRECTION.NONE)
    {
        if (_curDir == DIRECTION.NONE)
            return (DIRECTION)(UnityEngine.Random.Range(0, 2));

        if (_curDir == DIRECTION.VERTICAL)
            return DIRECTION.HORIZONTAL;
        else if (_curDir == DIRECTION.HORIZONTAL)
            return DIRECTION.VERTICAL;
        else
            return (DIRECTION)UnityEngine.Random.Range(0, 2);
    }
	
    /// <summary>
    /// Toggles one word's selection. Selecting rolls its letters off the grid so its cells are free
    /// during a move, and deselecting writes them back into its recorded cells. Passing null
    /// unmarks every selection and empties the list without writing letters back; OnSetWord calls
    /// it that way after it has already written the moved words.
    /// </summary>
    public void OnWordSelect(EditWord _ew)
    {
        // cancel select
        if (null == _ew && selectedWordList.Count > 0)
        {
            for (int i = 0; i < selectedWordList.Count; i++)
            {
                selectedWordList[i].IsSelecte(false);
            }
            selectedWordList.Clear();
        }

        // With a null argument and nothing selected, Contains(null) is false and the next branch
        // requires a non-null word, so nothing happens.
        if (selectedWordList.Contains(_ew))
        {
            _ew.IsSelecte(false);
            SetWord(_ew.Data);
            selectedWordList.Remove(_ew);
        }
        else if (_ew != null && !selectedWordList.Contains(_ew))
        {
            _ew.IsSelecte(true);
            Rollback(_ew.Data);
            selectedWordList.Add(_ew);
        }
    }

    /// <summary>
    /// Puts every selected word back into its original cells and clears the selection.
    /// </summary>
    public void OnWordSelectCancel()
    {
        if (selectedWordList.Count > 0)
        {
            for (int i = 0; i < selectedWordList.Count; i++)
            {
                SetWord(selectedWordList[i].Data);
                selectedWordList[i].IsSelecte(false);
            }
            selectedWordList.Clear();
        }
    }

    /// <summary>
    /// Moves the whole selection by one flat offset, so that the selected word with the smallest
    /// first index lands on the clicked cell. Example on a 15-wide grid: words starting at 16 and
    /// 48, with cell 20 clicked, give an offset of 4, so they move to 20 and 52. Because the offset
    /// is flat, a start at 13 plus 4 becomes 17, which is (2,1) on the next row. Every word is
    /// checked before any is written, so the move is all or nothing.
    /// </summary>
    public void OnSetWord(EditBoardPiece _ebp)
    {
        if (selectedWordList.Count <= 0)
            return;

        bool possible = true;
        int toPos = _ebp.point.y * boardWidth + _ebp.point.x;
        int firstPos = selectedWordList[0].Data.Indexs[0];
        for (int i = 0; i < selectedWordList.Count; i++)
        {
            firstPos = selectedWordList[i].Data.Indexs[0] <= firstPos ? selectedWordList[i].Data.Indexs[0] : firstPos;            
        }

        int checkPos = toPos - firstPos;
        for (int i = 0; i < selectedWordList.Count; i++)
        {
            // Here posX holds the shifted flat cell index, posY its column and posZ its row.
            int posX = selectedWordList[i].Data.Indexs[0] + checkPos;
            int posY = posX % boardWidth;
            int posZ = posX / boardWidth;

            if (!CanReplace(selectedWordList[i].Data.Word, new Point(posY, posZ), selectedWordList[i].Data.Dir))
            {
                possible = false;
                break;
            }
        }

        if (possible)
        {
            for (int i = 0; i < selectedWordList.Count; i++)
            {
                // A fresh BoardData is needed, because SetWord appends cells and the old data
                // still holds the previous ones.
                BoardData data = new BoardData();
                data.SetData(selectedWordList[i].Data.Dir, selectedWordList[i].Data.Word);
                int posX = selectedWordList[i].Data.Indexs[0] + checkPos;
                int posY = posX % boardWidth;
                int posZ = posX / boardWidth;

                SetWord(new Point(posY, posZ), data);

                selectedWordList[i].ChangeData(data);
                selectedWordList[i].gameObject.transform.position = boardPieces[data.Indexs[0]].transform.position;
                selectedWordList[i].gameObject.transform.localPosition = new Vector3(selectedWordList[i].gameObject.transform.localPosition.x, selectedWordList[i].gameObject.transform.localPosition.y, 0.0f);
            }

            OnWordSelect(null);
        }
        else
        {
            Debug.Log("Don't replace this words");
        }
    }

    /// <summary>
    /// Rotates a word about its first letter by switching its direction. CanReplace runs before
    /// Rollback, so the word's own letters are still on the grid during the check. If the word is
    /// selected, its new cells are recorded without writing letters, so it stays off the grid like
    /// the rest of the selection.
    /// </summary>
    public void OnRotate(EditWord _ew)
    {
        DIRECTION curDir = DIRECTION.NONE;
        int posX = _ew.Data.Indexs[0] % boardWidth;
        int posY = _ew.Data.Indexs[0] / boardWidth;

        if (_ew.Data.Dir == DIRECTION.HORIZONTAL)
            curDir = DIRECTION.VERTICAL;
        else 
            if (_ew.Data.Dir == DIRECTION.VERTICAL)
                curDir = DIRECTION.HORIZONTAL;

        if (CanReplace(_ew.Data.Word, new Point(posX, posY), curDir))
        {
            BoardData data = new BoardData();
            data.SetData(curDir, _ew.Data.Word);
            Rollback(_ew.Data);
            SetWord(new Point(posX, posY), data, !selectedWordList.Contains(_ew));
            _ew.Rotate(data);
        }
        else
        {
            Debug.Log("Don't rotate this words");
        }
    }

    /// <summary>
    /// Clicking a cell that holds a letter adds it to bonusList, or removes it if already there,
    /// and the bonus text is rebuilt in click order. Clicking cells with S, U and N gives "SUN";
    /// clicking the U cell again gives "SN".
    /// </summary>
    public void OnSelectBonusWord(EditBoardPiece _ebp)
    {
        if (string.IsNullOrEmpty(_ebp.Word))
            return;

        int index = boardPieces.IndexOf(_ebp);

        if (!bonusList.Contains(_ebp))
            bonusList.Add(_ebp);
        else
            bonusList.Remove(_ebp);

        bonusWord.text = string.Empty;
        for (int i = 0; i < bonusList.Count; i++)
        {
            bonusWord.text += bonusList[i].Word;
        }
    }

    /// <summary>
    /// Replaces any existing bonus word with the current bonus text, laid horizontally on the
    /// grid's last cells. The start is Count - bonusList.Count - 1: with 225 cells and 3 clicked
    /// cells it is 221, or (11,14), so the letters fill 221 to 223. This matches the text length
    /// when each clicked cell holds one character.
    /// </summary>
    public void MakeBonusWord()
    {
        if (string.IsNullOrEmpty(bonusWord.text))
        {
            Debug.Log("Bonus Word is null.");
            return;
        }

        // The previous bonus word is the last wordsList entry; it is rolled off the grid and
        // returned to BMPool first.
        if (hasBonusWord)
        {
            Rollback(wordsList[wordsList.Count - 1].Data);
            BMPool.Abandon(wordsList[wordsList.Count - 1].gameObject);
            wordsList.RemoveAt(wordsList.Count - 1);
            hasBonusWord = false;
        }

        BoardData tempData = new BoardData();
        tempData.SetData(DIRECTION.HORIZONTAL, bonusWord.text);

        int boardCount = boardPieces.Count - bonusList.Count - 1;
        int posX = boardCount % boardWidth;
        int posY = boardCount / boardWidth;

        SetWord(new Point(posX, posY), tempData);

        // Make with red
        MakeEditWord(new Color(0.98f, 0.5f, 0.44f), boardCount, tempData);
        wordsList[wordsList.Count - 1].IsBonusWord = true;
        hasBonusWord = true;
    }

    /// <summary>
    /// Removes the bonus word and forgets the clicked cells and text. Nothing happens if no bonus
    /// word is placed.
    /// </summary>
    public void RemoveBonusWord()
    {
        if (hasBonusWord)
        {
            Rollback(wordsList[wordsList.Count - 1].Data);
            BMPool.Abandon(wordsList[wordsList.Count - 1].gameObject);
            wordsList.RemoveAt(wordsList.Count - 1);
            hasBonusWord = false;
            bonusList.Clear();
            bonusWord.text = string.Empty;
        }
    }

    /// <summary>
    /// Writes the current layout as JSON. Every word's cells, bonus included, set a bounding box:
    /// topMostX/Y track the smallest column and row, leftMostX/Y the largest. Each cell is
    /// re-indexed as (y - minY) * levelWidth + (x - minX). Example: cells (3,2),(4,2),(5,2) and
    /// (5,3) give width 3 and height 2, so (5,3) becomes 1 * 3 + 2 = 5. Groups are joined with ','
    /// and '/', the format GenerateBoard(Data.Level) parses.
    /// </summary>
    public void SaveLevel()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("isSpecialLevel", isSpecialLevel);

        // The minimums start at the last cell's coordinates and the maximums at 0, so any word
        // cell moves them.
        int topMostX = (boardPieces.Count - 1) % boardWidth, topMostY = (boardPieces.Count - 1) / boardWidth;
        int leftMostX = 0, leftMostY = 0;

        for (int i = 0; i < wordsList.Count; i++)
        {
            for (int j = 0; j < wordsList[i].Data.Indexs.Count; j++)
            {
                int x = wordsList[i].Data.Indexs[j] % boardWidth;
                int y = wordsList[i].Data.Indexs[j] / boardWidth;

                topMostX = x <= topMostX ? x : topMostX;
                topMostY = y <= topMostY ? y : topMostY;
                leftMostX = x >= leftMostX ? x : leftMostX;
                leftMostY = y >= leftMostY ? y : leftMostY;
            }
        }

        int levelWidth = (leftMostX - topMostX) + 1;
        int levelHeight = (leftMostY - topMostY) + 1;
        data.Add("width", levelWidth);
        data.Add("height", levelHeight);

        // The bonus word is last in wordsList, so excluding the final entry keeps it out of
        // answers and words; it is written under "bonus" instead.
        int max = wordsList.Count;
        if (hasBonusWord)
            max -= 1;

        StringBuilder answers = new StringBuilder();
        StringBuilder visibleAnswers = new StringBuilder();
        for (int i = 0; i < max; i++)
        {
            if (!wordsList[i].IsVisibleWord)
            {
                for (int j = 0; j < wordsList[i].Data.Indexs.Count; j++)
                {
                    int posX = wordsList[i].Data.Indexs[j] % this.boardWidth;
                    int posY = wordsList[i].Data.Indexs[j] / this.boardWidth;
                    posX -= topMostX;
                    posY -= topMostY;

                    int sum = posY * levelWidth + posX;
                    answers.Append(sum.ToString());
                    if (j != wordsList[i].Data.Indexs.Count - 1)
                        answers.Append(",");
                }

                answers.Append("/");
            }
            else
            {
                for (int j = 0; j < wordsList[i].Data.Indexs.Count; j++)
                {
                    int posX = wordsList[i].Data.Indexs[j] % this.boardWidth;
                    int posY = wordsList[i].Data.Indexs[j] / this.boardWidth;
                    posX -= topMostX;
                    posY -= topMostY;

                    int sum = posY * levelWidth + posX;
                    visibleAnswers.Append(sum.ToString());
                    if (j != wordsList[i].Data.Indexs.Count - 1)
                        visibleAnswers.Append(",");
                }

                visibleAnswers.Append("/");
            }
        }

        // Each group ends with '/', so only the final trailing one is removed.
        if (answers.Length > 0)
        {
            if (answers[answers.Length - 1].Equals('/'))
                answers.Remove(answers.Length - 1, 1);
        }

        if (visibleAnswers.Length > 0)
        {
            if (visibleAnswers[visibleAnswers.Length - 1].Equals('/'))
                visibleAnswers.Remove(visibleAnswers.Length - 1, 1);
        }

        data.Add("answers", answers.ToString());
        if (visibleAnswers.Length > 0)
            data.Add("visibleanswers", visibleAnswers.ToString());

        // Rebuilds the wheel tiles from spellingList as it stands, so the saved order matches what
        // is shown.
        MakeSpelling(spellingList);

        List<string> tempWords = new List<string>();
        List<string> tempVisibleWords = new List<string>();
        for (int i = 0; i < max; i++)
        {
            if (!wordsList[i].IsVisibleWord)
                tempWords.Add(wordsList[i].Data.Word);
            else
                tempVisibleWords.Add(wordsList[i].Data.Word);
        }

        data.Add("words", tempWords);
        // Saves the wheel letters in their current order, including any swaps made with
        // OnMoveSpelling.
        data.Add("spellings", spellingList);
        if (tempVisibleWords.Count > 0)
            data.Add("visiblewords", tempVisibleWords);

        // bonus is saved as [text, cells of the bonus word, clicked cells], re-indexed the same
        // way; this is the layout GenerateBoard reads as bonus[0], bonus[1] and bonus[2]. Clicked
        // cells are found by their position in boardPieces.
        if (hasBonusWord)
        {
            List<string> tempBonus = new List<string>();
            tempBonus.Add(bonusWord.text);

            string tempStr = string.Empty;
            for (int i = 0; i < wordsList[wordsList.Count - 1].Data.Indexs.Count; i++)
            {
                int posX = wordsList[wordsList.Count - 1].Data.Indexs[i] % boardWidth;
                int posY = wordsList[wordsList.Count - 1].Data.Indexs[i] / boardWidth;

                posX -= topMostX;
                posY -= topMostY;

                int sum = posY * levelWidth + posX;
                if (i == 0)
                    tempStr = sum.ToString();
                else
                    tempStr = string.Format("{0},{1}", tempStr, sum.ToString());
            }
            tempBonus.Add(tempStr);

            string tempStrBonus = string.Empty;
            for (int i = 0; i < bonusList.Count; i++)
            {
                int originalPos = boardPieces.IndexOf(bonusList[i]);
                int posX = originalPos % boardWidth;
                int posY = originalPos / boardWidth;

                posX -= topMostX;
                posY -= topMostY;

                int sum = posY * levelWidth + posX;
                if (i == 0)
                    tempStrBonus = sum.ToString();
                else
                    tempStrBonus = string.Format("{0},{1}", tempStrBonus, sum.ToString());
            }
            tempBonus.Add(tempStrBonus);

            data.Add("bonus", tempBonus);
        }

        // Both are written as 0 here; MakePackage sets the real pack and position when it
        // assembles packs.
        data.Add("packIndex", 0);
        data.Add("levelIndex", 0);

        string jsonString = JsonWriter.Serialize(data);

        string path = GetTextPath();
        // The file is named after LevelID; File.WriteAllText replaces any existing file of that
        // name.
        path = string.Format("{0}/{1}.txt", path, LevelID);
        PlayerPrefs.SetInt("lastlevel", LevelID);
        File.WriteAllText(path, jsonString);
    }

    /// <summary>
    /// Reads levels/&lt;LevelID&gt;.txt, under the postfix folder when Data.Root.GetPostfix() is
    /// not empty, and rebuilds the board from it. Returns without change if the file does not
    /// exist.
    /// </summary>
    public void LoadLevel()
    {
        Data.Level data = null;

        string path = null;
        if (string.IsNullOrEmpty(Data.Root.GetPostfix()))
            path = Application.dataPath + "/Data/text/levels/" + LevelID.ToString() + ".txt";
        else
            path = Application.dataPath + "/Data/text/" + Data.Root.GetPostfix() + "/levels/" + LevelID.ToString() + ".txt";

        if (!File.Exists(path))
        {
            return;
        }
        using (StreamReader sr = new StreamReader(path))
        {
            // Read JSON data source to string
            string jsonData = sr.ReadToEnd();

            // Deserialize the JSON to object
            data = JsonReader.Deserialize<Data.Level>(jsonData);
        }

        GenerateBoard(data);
    }

    /// <summary>
    /// Reads the same file as LoadLevel, but hands the parsed level to Scene.ChangeTo for
    /// "PlayScene" instead of rebuilding the board.
    /// </summary>
    public void PlayLevel()
    {
        Data.Level data = null;

        string path = null;
        if (string.IsNullOrEmpty(Data.Root.GetPostfix()))
            path = Application.dataPath + "/Data/text/levels/" + LevelID.ToString() + ".txt";
        else
            path = Application.dataPath + "/Data/text/" + Data.Root.GetPostfix() + "/levels/" + LevelID.ToString() + ".txt";

        if (!File.Exists(path))
        {
            return;
        }
        using (StreamReader sr = new StreamReader(path))
        {
            // Read JSON data source to string
            string jsonData = sr.ReadToEnd();

            // Deserialize the JSON to object
            data = JsonReader.Deserialize<Data.Level>(jsonData);
        }

        Scene.ChangeTo("PlayScene", data);
    }

    /// <summary>
    /// Assembles every pack from PackInfo, whose arrays are parallel and indexed by pack. Level
    /// files are numbered consecutively from 1 across packs, with pack i taking the next
    /// levelcount[i] numbers: levelcount {3, 2} gives pack 0 levels 1 to 3 and pack 1 levels 4 and
    /// 5. A missing file ends that pack early, but the next pack still starts at its computed
    /// number. The result is written to Pack.txt.
    /// </summary>
    public void MakePackage()
    {
        PackInfo info = null;

        string path = null;
        if (string.IsNullOrEmpty(Data.Root.GetPostfix()))
            path = Application.dataPath + "/Data/text/PackInfo.txt";
        else
            path = Application.dataPath + "/Data/text/" + Data.Root.GetPostfix() + "/PackInfo.txt";

        if (!File.Exists(path))
        {
            return;
        }
        using (StreamReader sr = new StreamReader(path))
        {
            // Read JSON data source to string
            string jsonData = sr.ReadToEnd();

            // Deserialize the JSON to object
            info = JsonReader.Deserialize<PackInfo>(jsonData);
        }

        List<Dictionary<string, object>> final = new List<Dictionary<string, object>>();
        Dictionary<string, object> pack = null;

        List<Data.Level> levels = null;

        int start = 1;
        int count = 1;

        int levelIndex = 0;

        // desc, reward and levelcount must each have at least names.Length entries, or indexing
        // them throws.
        for (int i = 0; i < info.names.Length; i++)
        {
            pack = new Dictionary<string, object>();
            levels = new List<Data.Level>();

            pack.Add("name", info.names[i]);
            pack.Add("index", i);
            pack.Add("desc", info.desc[i]);
            pack.Add("reward", info.reward[i]);

            start = count;
            count = start + info.levelcount[i];
            levelIndex = 0;
            for (int j = start; j < count; j++)
            {
                string p = null;

                if (string.IsNullOrEmpty(Data.Root.GetPostfix()))
                    p = Application.dataPath + "/Data/text/levels/" + j.ToString() + ".txt";
                else
                    p = Application.dataPath + "/Data/text/" + Data.Root.GetPostfix() + "/levels/" + j.ToString() + ".txt";
                Data.Level data = null;
                if (File.Exists(p))
                {
                    using (StreamReader sr = new StreamReader(p))
                    {
                        // Read JSON data source to string
                        string jsonData = sr.ReadToEnd();

                        // Deserialize the JSON to object
                        data = JsonReader.Deserialize<Data.Level>(jsonData);

                        // levelIndex is the level's position within its pack, counted only over
                        // files that were found.
                        data.packIndex = i;
                        data.levelIndex = levelIndex;
                        levelIndex++;
                        levels.Add(data);
                    }                    
                }
                else
                {
                    break;
                }
            }

            pack.Add("levels", levels);
            final.Add(pack);
        }


        string jsonString = JsonWriter.Serialize(final);

        string p2 = null;
        if (string.IsNullOrEmpty(Data.Root.GetPostfix()))
            p2 = Application.dataPath + "/Data/text/Pack.txt";
        else
            p2 = Application.dataPath + "/Data/text/" + Data.Root.GetPostfix() + "/Pack.txt";
        File.WriteAllText(p2, jsonString);
    }

    /// <summary>
    /// With a null list, builds the letters the placed non-visible words need. Each word adds only
    /// the letters the list does not already cover, one removal per list entry, so each letter
    /// appears as often as its highest count in any single word. "CAT" gives C, A, T; "TACK" then
    /// adds only K; "TOOT" after [T, O] adds O and T. Tiles are then laid clockwise on a circle of
    /// radius 1.3, starting at the top, and each tile's click calls OnMoveSpelling here.
    /// </summary>
    public void MakeSpelling(List<char> list)
    {
        if (null == list)
        {
            list = new List<char>();
            for (int i = 0; i < words.Count; i++)
            {
                // The word is read from its EditWord, as ChangeBoard places words in another order.
                if (wordsList[i].IsVisibleWord)
                    continue;

                string tempStr = wordsList[i].Data.Word.Clone() as string;
                for (int j = 0; j < list.Count; j++)
                {
                    int removeIndex = tempStr.IndexOf(list[j]);
                    if (removeIndex >= 0)
                        tempStr = tempStr.Remove(removeIndex, 1);
                }
                for (int j = 0; j < tempStr.Length; j++)
                {
                    list.Add(tempStr[j]);
                }
            }

            spellingList = list;
        }

        if (null == editSpellingList)
            editSpellingList = new List<EditSpelling>();

        for (int i = 0; i < editSpellingList.Count; i++)
        {
            BMPool.Abandon(editSpellingList[i].gameObject);
        }
        editSpellingList.Clear();

        GameObject go = null;
        EditSpelling es = null;
        tk2dUIItem ui = null;

        // Example: 4 letters give a 90-degree step, so the tiles sit at top, right, bottom and
        // left; swapping Cos and Sin in the position is what starts at the top and runs clockwise.
        float degree = 360.0f / list.Count;
        float radius = 1.3f;

        for (int i = 0; i < list.Count; i++)
        {
            go = BMPool.GetItem("EditSpelling", spellingParent);
            if (go != null)
            {
                float radian = i * degree;
                float x = Mathf.Cos(radian * Mathf.Deg2Rad) * radius;
                float y = Mathf.Sin(radian * Mathf.Deg2Rad) * radius;

                go.transform.localPosition = new Vector3(y, x, -1);
                go.transform.localScale = Vector3.one;
                go.transform.localEulerAngles = Vector3.zero;

                es = go.GetComponent<EditSpelling>();
                ui = go.GetComponent<tk2dUIItem>();
            }
            if (null != es)
            {
                es.SetInfo(list[i]);

                editSpellingList.Add(es);
            }
            if (null != ui)
            {
                ui.sendMessageTarget = gameObject;
                ui.SendMessageOnClickMethodName = "OnMoveSpelling";
            }
        }
    }

    /// <summary>
    /// Swaps two wheel letters over two clicks. The first click marks a tile; the second swaps the
    /// letters on both tiles and at the same positions in spellingList, so the saved spelling order
    /// follows the wheel. This relies on editSpellingList and spellingList sharing indexes, as
    /// MakeSpelling builds them. Clicking the same tile twice swaps it with itself and just clears
    /// the mark.
    /// </summary>
    private void OnMoveSpelling(tk2dUIItem item)
    {
        EditSpelling m_es = item.gameObject.GetComponent<EditSpelling>();
        if (m_es != null)
        {
            if (!isFirstItem)
            {
                m_es.Select(true);

                firstEs = m_es;
                isFirstItem = true;
            }
            else
            {
                int firstIndex = editSpellingList.IndexOf(firstEs);
                int secondIndex = editSpellingList.IndexOf(m_es);

                char tempString = editSpellingList[firstIndex].Word;
                editSpellingList[firstIndex].SetInfo(editSpellingList[secondIndex].Word);
                editSpellingList[secondIndex].SetInfo(tempString);

                char temp = spellingList[firstIndex];
                spellingList[firstIndex] = spellingList[secondIndex];
                spellingList[secondIndex] = temp;

                firstEs.Select(false);
                m_es.Select(false);

                firstEs = null;
                isFirstItem = false;
            }
        }
    }

    /// <summary>
    /// Answers.txt is JSON holding a list of word arrays, one per level number.
    /// </summary>
    private void LoadAnswerInfo()
    {
        string path = null;
        if (string.IsNullOrEmpty(Data.Root.GetPostfix()))
            path = Application.dataPath + "/Data/text/Answers.txt";
        else
            path = Application.dataPath + "/Data/text/" + Data.Root.GetPostfix() + "/Answers.txt";

        using (StreamReader sr = new StreamReader(path))
        {
            // Read JSON data source to string
            string jsonData = sr.ReadToEnd();

            // Deserialize the JSON to object
            answerInfo = JsonReader.Deserialize<AnswerInfo>(jsonData);
        }
    }

    /// <summary>
    /// "&lt;&lt;" steps LevelID down with a floor of 1, "&gt;&gt;" steps it up with a cap of
    /// answers.Count - 1, and any other string keeps it. Example: with 10 entries, "&gt;&gt;" stays
    /// within 1 to 9. The words for that entry are then laid out with the stacked layout, since
    /// isNew is true.
    /// </summary>
    public void LoadAnswerInfoLevel(string str)
    {
        if (str.Equals("<<"))
        {
            LevelID--;

            if (LevelID <= 0)
                LevelID = 1;
        }
        else if (str.Equals(">>"))
        {
            LevelID++;
            if (LevelID >= answerInfo.answers.Count)
                LevelID = answerInfo.answers.Count - 1;
        }

        words.Clear();
        words.AddRange(answerInfo.answers[LevelID]);
        GenerateBoard(true, LevelID);
    }

    private string GetTextPath()
    {
        string path = null;
        if (string.IsNullOrEmpty(Data.Root.GetPostfix()))
            path = Application.dataPath + "/Data/text/levels";
        else
            path = Application.dataPath + "/Data/text/" + Data.Root.GetPostfix() + "/levels";
        return path;
    }

    /// <summary>
    /// Returns the lowest number from 1 that has no level file: with 1, 2 and 3 saved it returns 4,
    /// and with only 1 and 3 saved it returns 2.
    /// </summary>
    private int GetNextLevelIndex()
    {
        int index = 1;

        string path = null;
        if (string.IsNullOrEmpty(Data.Root.GetPostfix()))
            path = Application.dataPath + "/Data/text/levels/" + index.ToString() + ".txt";
        else
            path = Application.dataPath + "/Data/text/" + Data.Root.GetPostfix() + "/levels/" + index.ToString() + ".txt";

        while (File.Exists(path))
        {
            index++;

            if (string.IsNullOrEmpty(Data.Root.GetPostfix()))
                path = Application.dataPath + "/Data/text/levels/" + index.ToString() + ".txt";
            else
                path = Application.dataPath + "/Data/text/" + Data.Root.GetPostfix() + "/levels/" + index.ToString() + ".txt";
        }

        return index;
    }

    /// <summary>
    /// The JSON keys match these field names; the arrays are parallel, one entry per pack.
    /// </summary>
    class PackInfo
    {
        public string[] names;
        public string[] desc;
        public int[] levelcount;
        public int[] reward;
    }

    class AnswerInfo
    {
        public List<string[]> answers;
    }
}
