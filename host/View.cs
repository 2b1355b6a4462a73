/*
 * Reads the live object hierarchy and prints it for the screen command, and supplies the lookups
 * used by Commands' tap and click. Layers orders the roots a tap can reach, and Buttons and
 * ButtonName decide which items count and which method name they carry. Walk applies the same
 * collider and naming rules, so the names it lists are the ones Tap compares. Print writes the
 * scene, popup stack, music, overlays and the top layer, then the board and wheel state, reading
 * some private fields through reflection. Anything with an alpha of 0.01 or less counts as not
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

/// <summary>
/// What is shown, read from the objects: the popup stack, the overlay with the coins, and each
/// visible text, sprite and button of the top popup (or of the game scene); while playing, the
/// answer board, the wheel and the theme of their letter sprites; in the editor, its board, words
/// and wheel.
/// </summary>
static class View
{
    /// <summary>
    /// Used by Field to read private fields of game objects.
    /// </summary>
    const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>Where taps go, in order: the top popup, the overlay, the game scene.</summary>
    public static IEnumerable<GameObject> Layers()
    {
        // The popup comes first; active overlays and then active game scenes follow, each in the
        // order Engine.AllObjects yields them.
        GameObject popup = Scene.CurrentPopup();
        if (popup != null) yield return popup;
        foreach (GameObject go in Engine.AllObjects().Where(go => go.activeInHierarchy))
        {
            if (go.GetComponent<IUIOverlay>() != null) yield return go;
        }
        foreach (GameObject go in Engine.AllObjects().Where(go => go.activeInHierarchy))
        {
            if (go.GetComponent<IGameScene>() != null) yield return go;
        }
    }

    /// <summary>The buttons that a tap can reach: active, with their collider on.</summary>
    public static IEnumerable<tk2dUIItem> Buttons(GameObject layer)
    {
        // GetComponentsInChildren without true skips inactive objects, and the collider test drops
        // buttons whose collider the handler has switched off.
        return layer.GetComponentsInChildren<tk2dUIItem>().Where(i =>
        {
            BoxCollider box = i.GetComponent<BoxCollider>();
            return box != null && box.enabled;
        });
    }

    /// <summary>The message a button sends, or its toggle's or toggle group's.</summary>
    public static string ButtonName(tk2dUIItem item)
    {
        // A group wins over a toggle: a toggle inside a tk2dUIToggleButtonGroup reports the
        // group's change method, as ThemePopup's toggles report ChangeTheme.
        tk2dUIToggleButton toggle = item.GetComponent<tk2dUIToggleButton>();
        tk2dUIToggleButtonGroup group = toggle == null ? null : item.gameObject.GetComponentInParent<tk2dUIToggleButtonGroup>();
        if (group != null) return group.SendMessageOnChangeMethodName;
        if (toggle != null) return toggle.SendMessageOnToggleMethodName;
        return item.SendMessageOnClickMethodName;
    }

    public static List<string> Texts(GameObject go)
    {
        // Gives the visible plain text of the active TextMeshPro components under go; Tap matches
        // a button's NAME against these texts.
        return go.GetComponentsInChildren<TextMeshPro>().Where(t => t.color.a > 0.01f).Select(t => t.PlainText).ToList();
    }

    /// <summary>The word an editor word object holds.</summary>
    public static string WordOf(GameObject go)
    {
        EditWord word = go.GetComponent<EditWord>();
        // Returns null when the object has no EditWord or the word has no Data, so Click's name
        // comparison fails for it.
        return word != null && word.Data != null ? word.Data.Word : null;
    }

    public static void Print()
    {
        Console.WriteLine("scene: " + Engine.LoadedScene);
        // Without a Scene component, only the first object that the engine lists is described.
        if (UnityEngine.Object.FindObjectOfType<Scene>() == null)
        {
            Describe(Engine.AllObjects().FirstOrDefault());
            return;
        }
        Console.WriteLine("popups: " + string.Join(" > ", Scene.PopupNames()));
        if (BMSoundHelper.CurrentBGM != null) Console.WriteLine("music: " + BMSoundHelper.CurrentBGM);
        // Skips the popup when there is one and prints only overlay layers from the rest.
        foreach (GameObject layer in Layers().Skip(Scene.CurrentPopup() != null ? 1 : 0).Where(l => l.GetComponent<IUIOverlay>() != null))
        {
            Describe(layer);
        }
        // top is the first non-overlay layer: the popup if there is one, otherwise the first game
        // scene.
        GameObject top = Layers().FirstOrDefault(l => l.GetComponent<IUIOverlay>() == null);
        if (top != null) Describe(top);
        if (top != null) PrintPlay(top);
        GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
        // PlayPopup parents its GameManager directly under the popup root, and in that case
        // PrintPlay(top) has already covered it.
        if (game != null && (top == null || game.transform.parent != top.transform)) PrintPlay(game.gameObject);
        EditBoard editor = UnityEngine.Object.FindObjectOfType<EditBoard>();
        if (editor != null) PrintEditor(editor);
    }

    /// <summary>The visible texts, sprites and buttons under go, leaving out the boards.</summary>
    static void Describe(GameObject go)
    {
        if (go == null) return;
        Console.WriteLine("[" + go.name + "]");
        List<string> sprites = new List<string>(), buttons = new List<string>();
        Walk(go, sprites, buttons);
        if (sprites.Count > 0) Console.WriteLine("  sprites: " + string.Join(" ", sprites));
        if (buttons.Count > 0) Console.WriteLine("  buttons: " + string.Join(" ", buttons));
        // GUI labels are listed only for game scene layers, and empty labels are skipped.
        if (GUI.Drawn.Count > 0 && go.GetComponent<IGameScene>() != null) Console.WriteLine("  gui: " + string.Join(" ", GUI.Drawn.Where(t => t.Length > 0)));
    }

    static void Walk(GameObject go, List<string> sprites, List<string> buttons)
    {
        // Boards and editor pieces are left to PrintPlay and PrintEditor; inactive subtrees are
        // skipped entirely.
        if (!go.activeInHierarchy || go.GetComponent<AnswerBoard>() != null || go.GetComponent<LetterPlate>() != null
            || go.GetComponent<EditBoardPiece>() != null || go.GetComponent<EditWord>() != null || go.GetComponent<EditSpelling>() != null)
        {
            return;
        }
        foreach (TextMeshPro text in go.GetComponents<TextMeshPro>())
        {
            // Line breaks are escaped, so each text stays on one output line.
            if (text.color.a > 0.01f && !string.IsNullOrEmpty(text.PlainText)) Console.WriteLine("  " + Label(go) + ": \"" + text.PlainText.Replace("\n", "\\n") + "\"");
        }
        foreach (tk2dTextMesh text in go.GetComponents<tk2dTextMesh>())
        {
            if (text.color.a > 0.01f && !string.IsNullOrEmpty(text.text)) Console.WriteLine("  " + Label(go) + ": \"" + text.text + "\"");
        }
        foreach (tk2dBaseSprite sprite in go.GetComponents<tk2dBaseSprite>())
        {
            Vector3 scale = sprite.transform.lossyScale;
            // lossyScale includes the parents' scale, so a sprite collapsed by any ancestor is
            // skipped as well.
            if (sprite.color.a <= 0.01f || Math.Abs(scale.x) < 0.01f || Math.Abs(scale.y) < 0.01f) continue;
            string label = string.IsNullOrEmpty(sprite.spriteName) ? Label(go) : Label(go) + ":" + sprite.spriteName;
            // A partly transparent sprite shows its alpha, so alpha 0.5 prints "name(50%)".
            sprites.Add(sprite.color.a < 0.99f ? string.Format("{0}({1:0}%)", label, sprite.color.a * 100) : label);
        }
        tk2dUIItem item = go.GetComponent<tk2dUIItem>();
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (item != null && box != null && box.enabled)
        {
            string name = ButtonName(item);
            // A button named "3" that sends OnStars prints as "OnStars(3)", while a button named
            // after its own method prints only the method.
            if (item.name != name) name += "(" + item.name + ")";
            tk2dUIToggleButton toggle = go.GetComponent<tk2dUIToggleButton>();
            if (toggle != null) name += toggle.IsOn ? "[on]" : "[off]";
            buttons.Add(name);
        }
        foreach (Transform child in go.transform) Walk(child.gameObject, sprites, buttons);
    }

    /// <summary>An object's name; an array element's with its field's name, as bgButtonUp/0.</summary>
    static string Label(GameObject go)
    {
        // For a child "0" under "bgButtonUp", this prints "bgButtonUp/0".
        return char.IsDigit(go.name[0]) && go.transform.parent != null ? go.transform.parent.name + "/" + go.name : go.name;
    }

    /// <summary>The answer board, one cell per tile: '.' no tile, '_' hidden letter, upper case
    /// found, lower case hinted; '*' marks the butterfly and '+' a star tile. Then the wheel
    /// clockwise from the top, and the theme that names their letter sprites (XMAS_w).</summary>
    static void PrintPlay(GameObject scope)
    {
        foreach (AnswerBoard board in scope.GetComponentsInChildren<AnswerBoard>())
        {
            List<AnswerWord> tiles = board.AnswerWordList;
            // The width is the number of distinct x positions rounded to two decimals. Rows are
            // consecutive runs of that many tiles from AnswerWordList; for example, three columns
            // and 9 tiles print 3 rows.
            int width = tiles.Select(t => Math.Round(t.transform.localPosition.x, 2)).Distinct().Count();
            Console.WriteLine("  board:");
            for (int row = 0; width > 0 && row * width < tiles.Count; row++)
            {
                string line = string.Concat(tiles.Skip(row * width).Take(width).Select(Cell));
                // TrimEnd drops the blank marks at the end of the row.
                Console.WriteLine("    " + line.TrimEnd());
            }
        }
        List<LetterPlate> plates = scope.GetComponentsInChildren<LetterPlate>().OrderBy(p =>
        {
            Vector3 pos = p.transform.localPosition;
            // Atan2(x, y) measures clockwise from +y, and adding 2π before the modulo maps the
            // result to 0 up to 2π. (0,1) gives 0, (1,0) gives π/2 and (-1,0) gives 3π/2, so the
            // top plate comes first.
            return (Math.Atan2(pos.x, pos.y) + 2 * Math.PI) % (2 * Math.PI);
        }).ToList();
        if (plates.Count > 0) Console.WriteLine("  wheel: " + string.Join(" ", plates.Select(p => p.Word)));
        foreach (InputBoard input in scope.GetComponentsInChildren<InputBoard>())
        {
            string word = string.Concat(input.GetComponentsInChildren<InputWord>().Select(w => w.Word.ToUpper()));
            tk2dSlicedSprite bg = Field<tk2dSlicedSprite>(input, "bg");
            // The input is printed only when it has letters and its background is visible.
            if (word.Length > 0 && bg.color.a > 0.01f) Console.WriteLine("  input: " + word + " (" + ColorName(bg.color) + ")");
        }
        IEnumerable<MonoBehaviour> lettered = plates.Concat<MonoBehaviour>(scope.GetComponentsInChildren<AnswerWord>().Where(t => !string.IsNullOrEmpty(t.Word)));
        // The skin is the sprite name before its first underscore, and Distinct prints a shared
        // theme once.
        List<string> skins = lettered.Select(l => Field<tk2dSprite>(l, "img_word").spriteName.Split('_')[0]).Distinct().ToList();
        if (skins.Count > 0) Console.WriteLine("  letter skin: " + string.Join(" ", skins));
    }

    /// <summary>The feedback colours of the input board by name.</summary>
    static string ColorName(Color c)
    {
        var names = new[] { ("plain", 235, 237, 203), ("green", 59, 173, 10), ("orange", 250, 152, 2), ("red", 232, 41, 41), ("blue", 61, 193, 242) };
        // Picks the nearest entry by the summed absolute RGB differences, ignoring alpha. Pure red
        // scores about 0.41 against red and 0.62 against orange, so it prints red.
        return names.OrderBy(n => Math.Abs(n.Item2 / 255f - c.r) + Math.Abs(n.Item3 / 255f - c.g) + Math.Abs(n.Item4 / 255f - c.b)).First().Item1;
    }

    static string Cell(AnswerWord tile)
    {
        // A tile with no word prints '.', a shown tile its letter, a hinted tile the letter in
        // lower case, and any other tile '_'.
        string letter = string.IsNullOrEmpty(tile.Word) ? "." : tile.IsShow ? tile.Word : tile.IsShowHint ? tile.Word.ToLower() : "_";
        // The butterfly mark wins over the star, and the star child is checked only on tiles that
        // have a LinkWord.
        string mark = tile.IsSpecialWord ? "*" : tile.LinkWord != null && tile.transform.Find("star").gameObject.activeSelf ? "+" : " ";
        return letter + mark;
    }

    static T Field<T>(object target, string name)
    {
        // Reads the field through the object's runtime type and casts the value to T.
        return (T)target.GetType().GetField(name, AnyField).GetValue(target);
    }

    /// <summary>The editor's board within the cells in use, its words and its wheel.</summary>
    static void PrintEditor(EditBoard editor)
    {
        Console.WriteLine("  level: " + editor.LevelID);
        List<EditBoardPiece> pieces = Field<List<EditBoardPiece>>(editor, "boardPieces");
        if (pieces != null && pieces.Any(p => p.IsContain))
        {
            List<EditBoardPiece> used = pieces.Where(p => p.IsContain).ToList();
            // The printed grid is the bounding box of the used pieces, so empty rows and columns
            // around them are left out.
            int x0 = used.Min(p => p.point.x), x1 = used.Max(p => p.point.x), y0 = used.Min(p => p.point.y), y1 = used.Max(p => p.point.y);
            Console.WriteLine(string.Format("  board from {0},{1}:", x0, y0));
            for (int y = y0; y <= y1; y++)
            {
                string line = "";
                for (int x = x0; x <= x1; x++)
                {
                    // Each cell is found by its point, so the list need not be in row order.
                    EditBoardPiece piece = pieces.First(p => p.point.x == x && p.point.y == y);
                    line += (piece.IsContain ? piece.Word : ".") + " ";
                }
                Console.WriteLine("    " + line.TrimEnd());
            }
        }
        List<EditWord> words = Field<List<EditWord>>(editor, "wordsList");
        foreach (EditWord word in words ?? new List<EditWord>())
        {
            if (word.Data.Indexs.Count == 0) { Console.WriteLine("  word " + word.Data.Word + " " + word.Data.Dir + " without a place"); continue; }
            int start = word.Data.Indexs[0];
            string flags = (Field<bool>(word, "isSelected") ? " selected" : "") + (word.IsVisibleWord ? " visible" : "") + (word.IsBonusWord ? " bonus" : "");
            // The first index is split by the board width: if BOARD is 15, index 47 prints as 2,3.
            Console.WriteLine(string.Format("  word {0} {1} at {2},{3}{4}", word.Data.Word, word.Data.Dir, start % editor.BOARD, start / editor.BOARD, flags));
        }
        List<EditSpelling> letters = Field<List<EditSpelling>>(editor, "editSpellingList");
        if (letters != null && letters.Count > 0)
        {
            Console.WriteLine("  wheel: " + string.Join(" ", letters.Select(l =>
                l.Word + (Field<tk2dSprite>(l, "word").color == Color.red ? "*" : ""))));
        }
    }
}
