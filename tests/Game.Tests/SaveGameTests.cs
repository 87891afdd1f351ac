/*
 * Checks SaveGame on its own. The constructor gives each test a new temporary persistent data
 * path, and xUnit builds a new instance per test, so no test reads a file another wrote.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class SaveGameTests
{
    public SaveGameTests()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    [Fact]
    public void SaveThenLoadRestoresTheSettings()
    {
        SaveGame first = new SaveGame();
        first.save_game.language_selected = "pl";
        first.save_game.active_sound = false;
        first.save_game.do_tutorial = true;
        first.Save();

        SaveGame second = new SaveGame();
        second.Load();
        Assert.Equal("pl", second.save_game.language_selected);
        Assert.False(second.save_game.active_sound);
        Assert.True(second.save_game.do_tutorial);
    }

    [Fact]
    public void LoadWithoutAFileKeepsTheDefaults()
    {
        // With no file in the fresh folder, Load keeps the defaults: NONE, sound on, tutorial not
        // done.
        SaveGame save = new SaveGame();
        save.Load();
        Assert.Equal("NONE", save.save_game.language_selected);
        Assert.True(save.save_game.active_sound);
        Assert.False(save.save_game.do_tutorial);
    }

    [Fact]
    public void AFileOfAnotherTypeIsRefused()
    {
        // A file under the save name holding a List<int> makes Load throw SerializationException
        // instead of falling back to defaults.
        using (FileStream file = File.Create(Path.Combine(Application.persistentDataPath, "SAVE_DERBY.dat")))
            new BinaryFormatter().Serialize(file, new System.Collections.Generic.List<int> { 1 });
        Assert.Throws<SerializationException>(() => new SaveGame().Load());
    }
}
