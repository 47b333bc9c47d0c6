/*
 * Holds the results of analysing a song, including per-band analyses, beat indices and beats keyed
 * by index. Serialize stores it with BinaryFormatter as a file named after the song plus .rthm in
 * Application.persistentDataPath. Deserialize reads that file back by name into a new SongData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class SongData
{
    public SongData(List<Analysis> analyses, Analysis low, Analysis mid, Analysis high, Analysis all, string name, int length, List<int> beatIndices, Dictionary<int, Beat> beats)
    {
        this.analyses = analyses;
        this.low=low;
        this.mid = mid;
        this.high = high;
        this.all = all;
        this.name = name;
        this.length = length;
        this.beatIndices = beatIndices;
        this.beats = beats;
    }

    public void Test()
    {

    }

    public void Serialize()
    {
        IFormatter formatter = new BinaryFormatter();
        // FileMode.Create overwrites an existing file of the same name. Every field type, Analysis
        // and Beat included, must be serializable.
        Stream stream = new FileStream(Application.persistentDataPath + Path.DirectorySeparatorChar + name + ".rthm",
                                       FileMode.Create, FileAccess.Write, FileShare.None);

        try
        {
            formatter.Serialize(stream, this);
        }
        finally
        {
            // Closed in finally so a failed write does not leave the file open.
            stream.Close();
        }

    }

    public static SongData Deserialize(string name)
    {
        IFormatter formatter = new BinaryFormatter();
        // FileMode.Open throws if no file with this name exists.
        Stream stream = new FileStream(Application.persistentDataPath + Path.DirectorySeparatorChar + name + ".rthm",
                                       FileMode.Open, FileAccess.Read, FileShare.Read);

        SongData sd;
        try
        {
            sd = (SongData)formatter.Deserialize(stream);
        }
        finally
        {
            stream.Close();
        }

        return sd;
    }

    public List<Analysis> analyses;
    public Analysis low;
    public Analysis mid;
    public Analysis high;
    public Analysis all;

    public List<int> beatIndices;
    public Dictionary<int, Beat> beats;

    public string name;
    public int length; 
}
