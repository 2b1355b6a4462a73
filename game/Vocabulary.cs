using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dictionary of extra words. The shipped word list (Data/words, one word a line) is indexed by
/// two-letter prefix once; LoadVocabulary adds the words of a prefix to the words in play.
/// </summary>
public class Vocabulary : SingletonMonoBehaviour<Vocabulary>
{
    private Dictionary<string, List<string>> wordsByPrefix;
    private readonly HashSet<string> loadedWords = new HashSet<string>();

    public void LoadVocabulary(string prefix)
    {
        if (wordsByPrefix == null)
        {
            ReadWordList();
        }

        List<string> words;
        if (wordsByPrefix.TryGetValue(prefix.ToUpper(), out words))
        {
            loadedWords.UnionWith(words);
        }
    }

    public bool IsExtraWord(string word)
    {
        return loadedWords.Contains(word.ToUpper());
    }

    private void ReadWordList()
    {
        wordsByPrefix = new Dictionary<string, List<string>>();
        TextAsset asset = Resources.Load<TextAsset>("Data/words");
        foreach (string line in asset.text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string word = line.Trim().ToUpper();
            if (word.Length < 2)
            {
                continue;
            }

            string prefix = word.Substring(0, 2);
            if (!wordsByPrefix.ContainsKey(prefix))
            {
                wordsByPrefix[prefix] = new List<string>();
            }
            wordsByPrefix[prefix].Add(word);
        }
    }
}
