/*
 * Loads comma-separated text into a jagged string table. Row 0 holds the column keys, column 0 of
 * each row holds its id, and the class answers lookups by key, id or row index. The Load overloads
 * take text from an AssetBundle, a given string or Resources, and normalise it the same way before
 * splitting, so one of them must run before any lookup. Lookups scan linearly and take the first
 * match. Get, GetId and GetByIndex use column 0 or row 0 to mean not found, so the id column and
 * the header row can't be read through them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJson;

public class CSV
{
    public string[][] table;
    public string[] keys;

    private int rowCount;
    private string name = string.Empty;

    public void Load(string csvName, AssetBundle bundle)
    {
        name = csvName;
        TextAsset textass = bundle.LoadAsset(csvName, typeof(TextAsset)) as TextAsset;
        string text = textass.text;
        // Every \r becomes a break and then doubled breaks collapse, so a \r\n line ending turns
        // into \n\n and then a single \n.
        text = text.Replace("\r", "\n");
        text = text.Replace("\n\n", "\n");
        if (!text.EndsWith("\n")) text += "\n";
        string[] rows = text.Split(new char[] { '\n' });

        // A line break ends the text, so the last split element is empty and is dropped.
        table = new string[rows.Length - 1][];
        for (int i = 0; i < rows.Length - 1; i++)
        {
            // Cells are split on every comma with no quoting, and each literal <br> in a cell
            // becomes a line break.
            table[i] = rows[i].Split(new char[] { ',' });

            for (int j = 0; j < table[i].Length; j++)
            {
                table[i][j] = table[i][j].Replace("<br>", "\n");
            }
        }
        keys = table[0];
        rowCount = table.Length - 1;
    }

    public void Load(string csvName, string text)
    {
        name = csvName;

        text = text.Replace("\r", "\n");
        text = text.Replace("\n\n", "\n");
        if (!text.EndsWith("\n")) text += "\n";
        string[] rows = text.Split(new char[] { '\n' });

        table = new string[rows.Length - 1][];
        for (int i = 0; i < rows.Length - 1; i++)
        {
            table[i] = rows[i].Split(new char[] { ',' });

            for (int j = 0; j < table[i].Length; j++)
            {
                table[i][j] = table[i][j].Replace("<br>", "\n");
            }
        }
        keys = table[0];
        rowCount = table.Length - 1;
    }


    public void Load(string csv)
    {
        name = csv;

        string text = null;

        // The asset is looked up under Resources as StaticData/ followed by the given name.
        TextAsset textass = Resources.Load("StaticData" + "/" + csv, typeof(TextAsset)) as TextAsset;
        text = textass.text;
        text = text.Replace("\r", "\n");
        text = text.Replace("\n\n", "\n");
        if (!text.EndsWith("\n")) text += "\n";
        string[] rows = text.Split(new char[] { '\n' });

        // Besides the empty piece after the final break, one more entry is dropped for the skipped
        // first line.
        table = new string[rows.Length - 2][];
        for (int i = 0; i < rows.Length - 2; i++)
        {
            // This overload skips the file's first line, so keys come from the second line.
            table[i] = rows[i + 1].Split(new char[] { ',' });

            for (int j = 0; j < table[i].Length; j++)
            {
                table[i][j] = table[i][j].Replace("<br>", "\n");
            }
        }
        keys = table[0];
        rowCount = table.Length - 1;
    }

    public void Load_Replace(string csv,char oldSeparator,char newSeparator)
    {
        name = csv;

        string text = null;

        // Reads from Data/ under Resources instead of StaticData/.
        TextAsset textass = Resources.Load("Data" + "/" + csv, typeof(TextAsset)) as TextAsset;
        text = textass.text;
        text = text.Replace("\r", "\n");
        text = text.Replace("\n\n", "\n");
        if (!text.EndsWith("\n")) text += "\n";
        string[] rows = text.Split(new char[] { '\n' });

        table = new string[rows.Length - 1][];
        for (int i = 0; i < rows.Length - 1; i++)
        {
            // Each oldSeparator is rewritten to newSeparator before the comma split, so passing
            // ',' as newSeparator loads a file that uses another delimiter.
            table[i] = rows[i].Replace(oldSeparator, newSeparator).Split(new char[] { ',' });

            for (int j = 0; j < table[i].Length; j++)
            {
                table[i][j] = table[i][j].Replace("<br>", "\n");
            }
        }
        keys = table[0];
        rowCount = table.Length - 1;
    }

    /// <summary>
    /// Returns 0 for an unknown key, which cannot be told apart from the id column.
    /// </summary>
    public int GetKeyCol(string key)
    {
        for (int colIndex = 0; colIndex < keys.Length; colIndex++)
        {
            if (keys[colIndex] == key)
            {
                return colIndex;
            }
        }
        return 0;
    }

    public int GetRowCount()
    {
        return rowCount;
    }

    public Dictionary<string, string> GetRowById(string id)
    {
        if (table == null)
            return null;
        Dictionary<string, string> result = new Dictionary<string, string>();
        for (int i = 0; i < table.Length; i++)
        {
            // The header row is scanned too, so an id equal to the first key returns each key
            // mapped to itself.
            if (table[i][0] == id)
            {
                // Reads one cell per key, so a row shorter than the header throws
                // IndexOutOfRangeException.
                for (int j = 0; j < keys.Length; j++)
                    result[keys[j]] = table[i][j];
                break;
            }
        }
        // No match, or an empty key list, leaves the dictionary empty and gives null.
        if (result.Count == 0)
            return null;
        return result;
    }

    public string Get(string key, string id, string defaultVal = "")
    {
        if (table != null && keys != null)
        {
            int keyCol = 0, rowId = 0;
            for (int colIndex = 0; colIndex < keys.Length; colIndex++)
            {
                if (keys[colIndex] == key)
                {
                    keyCol = colIndex;
                    break;
                }
            }

            for (int rows = 0; rows < table.Length; rows++)
            {
                if (table[rows][0] == id)
                {
                    rowId = rows;
                    break;
                }
            }
            // Zero doubles as not found, so a key in column 0 or an id found only in the header
            // row returns defaultVal; an empty cell does too.
            if (keyCol != 0 && rowId != 0)
            {
                string _str = table[rowId][keyCol];
                return _str == string.Empty ? defaultVal : _str;
            }
            else
            {
                return defaultVal;
            }
        }
        else
        {
            return defaultVal;
        }
    }

    public string GetId(string key, string value)
    {
        if (table != null && keys != null)
        {
            int keyCol = 0, rowId = 0;
            for (int colIndex = 0; colIndex < keys.Length; colIndex++)
            {
                if (keys[colIndex] == key)
                {
                    keyCol = colIndex;
                    break;
                }
            }

            // An unknown key leaves keyCol at 0, so the value is compared against the ids
            // themselves.
            for (int rows = 0; rows < table.Length; rows++)
            {
                if (table[rows][keyCol] == value)
                {
                    rowId = rows;
                    break;
                }
            }
            // Matches in the id column or in the header row return string.Empty, just as misses
            // do.
            if (keyCol != 0 && rowId != 0)
            {
                string _str = table[rowId][0];
                return _str;
            }
        }
        return string.Empty;
    }

    public string GetByIndex(string key, int index)
    {
        if (table != null && keys != null)
        {
            int keyCol = 0, rowId = index;
            for (int colIndex = 0; colIndex < keys.Length; colIndex++)
            {
                if (keys[colIndex] == key)
                {
                    keyCol = colIndex;
                    break;
                }
            }

            // index counts table rows with the header at 0, so index 0 returns string.Empty and 1
            // is the first data row; an unknown key reads column 0.
            if (rowId != 0)
            {
                return table[rowId][keyCol];
            }
            else
            {
                return string.Empty;
            }
        }
        else
        {
            return string.Empty;
        }
    }

    public JsonObject ToJson()
    {
        bool hasSNum = false;
        int sNumCol = 0;
        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i] == "SNum")
            {
                hasSNum = true;
                sNumCol = i;
                break;
            }
        }
        JsonObject result = new JsonObject();
        // Starts at 1 to skip the header row; every cell of each row, including the id column, is
        // passed to TrySet.
        for (int i = 1; i < table.Length; i++)
        {
            for (int j = 0; j < table[i].Length; j++)
            {
                // With an SNum column, each cell goes with the row id, that row's SNum cell and
                // its column key; without one, it goes with just the id and the key.
                if (hasSNum)
                {
                    result.TrySet(new object[]{
                        table[i][0],
                        table[i][sNumCol],
                        table[0][j],
                        table[i][j]
                    });
                }
                else
                {
                    result.TrySet(new object[]{
                        table[i][0],
                        table[0][j],
                        table[i][j]
                    });
                }
            }
        }
        return result;
    }

    public JsonObject ToJson(string id)
    {
        // With no matching id, rows stays 0, and the header row is returned, pairing every key
        // with itself.
        int rows = 0;
        for (int i = 0; i < table.Length; i++)
        {
            if (table[i][0] == id)
            {
                rows = i;
                break;
            }
        }
        JsonObject result = new JsonObject();
        for (int i = 0; i < keys.Length; i++)
        {
            result.TrySet(new object[]{
                keys[i],
                table[rows][i]
            });
        }
        return result;
    }

    public JsonObject ToJson(string id, int rows)
    {

        bool isValid = false;

        // Only the given row is checked: a mismatched id returns null rather than searching other
        // rows.
        if (table[rows][0] == id)
        {
            isValid = true;
        }

        if (!isValid)
            return null;

        JsonObject result = new JsonObject();
        for (int i = 0; i < keys.Length; i++)
        {
            result.TrySet(new object[] { keys[i], table[rows][i] });
        }
        return result;
    }

    /// <summary>
    /// Includes the header row, so this is one more than GetRowCount.
    /// </summary>
    public int Count()
    {
        return table.Length;
    }

    public bool ContainsId(string id)
    {
        // The header row is scanned as well, so the first key also counts as an id.
        for (int i = 0; i < table.Length; i++)
        {
            if (table[i][0] == id)
            {
                return true;
            }
        }
        return false;
    }
}
