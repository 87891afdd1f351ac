/*
 * Keeps the game's settings in a serializable SaveDerby object and writes it to, or reads it from,
 * a binary file in the persistent data folder. Load limits deserialization to the SaveDerby type
 * through its binder.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class SaveDerby
{
    public bool do_tutorial;
    public int num_match_spot;
    

    public string language_selected;
    public bool active_sound;

    /// <summary>
    /// These defaults stay in effect when no save file exists, because Load then leaves the object
    /// untouched.
    /// </summary>
    public SaveDerby()
    {
        do_tutorial = false;
        num_match_spot = 0;
        language_selected = "NONE";
        active_sound = true;

    }

}

sealed class SaveDerbyBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        // Only the exact full name of SaveDerby resolves, and any other type named in the file
        // throws instead of being created.
        if (typeName == typeof(SaveDerby).FullName)
            return typeof(SaveDerby);

        throw new SerializationException("Unexpected type in save file: " + typeName);
    }
}

public class SaveGame : MonoBehaviour {

    private static string SAVE_NAME = "SAVE_DERBY";
    public SaveDerby save_game = new SaveDerby();

    public void Save()
    {
        string path = Application.persistentDataPath + "/" + SAVE_NAME + ".dat";

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(path, FileMode.OpenOrCreate);

        bf.Serialize(file, save_game);

        file.Close();
    }

    public void Load()
    {
        string path = Application.persistentDataPath + "/" + SAVE_NAME + ".dat";


        // With no file, the current save_game is kept. If deserializing throws, the assignment
        // never happens and save_game stays as it was.
        if (File.Exists(path))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDerbyBinder();
            // A file that does not deserialize still gets closed before the exception goes on.
            using (FileStream file = File.Open(path, FileMode.Open))
                save_game = (SaveDerby)bf.Deserialize(file);
        }
    }
}
