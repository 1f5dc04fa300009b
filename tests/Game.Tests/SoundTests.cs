/*
 * Tests MusicManager. It covers background-music fade-in; the effect, voice and roar sources; 3D
 * sounds attached to objects; volumes kept in PlayerPrefs; and the cap on repeated effects within
 * each half second. Sound files are empty resources. SoundOn enables effects through saved
 * DBManager data, and the second Frames argument is the length of each frame in seconds.
 */
using UnityEngine;
using Xunit;

public class SoundTests : EngineTest
{
    static MusicManager Music => Singleton<MusicManager>.Instance;

    /// <summary>Turns sound effects on as the saved local value does ("sound" "0").</summary>
    void SoundOn()
    {
        Write("Persistent/" + DBManager.FileName, "{\"sound\":\"0\"}");
        // Init reloads the file just written.
        Singleton<DBManager>.Instance.Init();
    }

    [Fact]
    public void MusicFadesInAndSoundsPlayOnTheirSources()
    {
        foreach (string s in new[] { "BGM/Main", "SE/Hit", "CV/Ann_Hello", "SE/Roar", "SE/Sail" })
            Resource("Sound/" + s + ".wav", "");
        SoundOn();
        Data("girl", "{\"3\":{\"Audio\":\"ann\"}}");
        // Hero 3's Audio key and the voice table together map PlayCV("3", "hello") to its CV clip.
        Data("voice", "{\"ann\":{\"hello\":\"Ann_Hello\"}}");
        // Target volume 0.5: the fade starts low and reaches it within 42 frames of 0.125 s.
        Music.BGMVolume(0.5f);

        Music.PlayMusic("BGM/Main");
        Frames(2, 0.125f);
        Assert.Equal("Main", Music.music.clip.name);
        Assert.True(Music.music.loop);
        Assert.Equal("BGM/Main", Music.GetCurMusic());
        Assert.InRange(Music.music.volume, 0.01f, 0.1f);
        Frames(40, 0.125f);
        Assert.InRange(Music.music.volume, 0.5f, 0.52f);

        Music.PlaySound("SE/Hit");
        Music.PlayCV("3", "hello");
        Music.PlayRoar("Roar");
        var ship = new GameObject("Ship");
        Music.StereoMusic("m1", ship, "SE/Sail", true, 19f, 0.8f);
        // The effect, voice and roar sounds each play on their own source: sound, sound2 and
        // sound3.
        Frames(1, 0f);
        Assert.True(Music.sound.isPlaying);
        Assert.True(Music.sound2.isPlaying);
        Assert.True(Music.sound3.isPlaying);
        var source = ship.GetComponent<AudioSource>();
        // StereoMusic adds a fully 3D looping source to the object, with the given range and
        // volume.
        Assert.Equal(("Sail", true, 19f, 0.8f, 1f), (source.clip.name, source.loop, source.maxDistance, source.volume, source.spatialBlend));
        Music.StereoArray(false);
        // StereoArray(false) disables the stereo sources.
        Assert.False(source.enabled);

        Music.StopStereoMusic("m1", ship);
        Music.StopAll();
        Frames(1, 0f);
        // Stopping removes the source component from the object.
        Assert.Null(ship.GetComponent<AudioSource>());
        Assert.False(Music.isBackgroundMusicPlaying());
        Assert.False(Music.sound.isPlaying || Music.sound2.isPlaying || Music.sound3.isPlaying);
    }

    [Fact]
    public void PlayOnceDoesNotLoop()
    {
        Resource("Sound/BGM/Win.wav", "");
        Music.PlayOnce("BGM/Win");
        Frames(1);
        Assert.Equal("Win", Music.music.clip.name);
        Assert.False(Music.music.loop);
    }

    [Fact]
    public void VolumesAreKeptUnderTheirOwnKeys()
    {
        Music.BGMVolume(0.5f);
        Music.SoundVolume(0.4f);
        Music.VoiceVolume(0.3f);
        Music.RoarVolume(0.2f);
        Object.Destroy(Music.gameObject);
        // The next Music access reads the volumes back, so they must have been saved under their
        // keys.
        Frames(1);

        Assert.Equal((0.5f, 0.4f, 0.3f, 0.2f), (Music.bgmVolume, Music.soundVolume, Music.voiceVolume, Music.roarVolume));
        // The roar source takes the roar volume.
        Assert.Equal(0.2f, Music.sound3.volume);
    }

    [Fact]
    public void MissingVolumesDefaultToFullWithoutTouchingOthers()
    {
        PlayerPrefs.SetFloat("Sound", 0.4f);
        // Only Sound is set; the unset volumes read as 1.
        Assert.Equal((1f, 0.4f, 1f, 1f), (Music.bgmVolume, Music.soundVolume, Music.voiceVolume, Music.roarVolume));
        // Sound keeps 0.4 while Voice and Roar now hold 1. PlayerPrefs.GetFloat returns 0 for a
        // missing key, so reading the defaults stored them.
        Assert.Equal((0.4f, 1f, 1f), (PlayerPrefs.GetFloat("Sound"), PlayerPrefs.GetFloat("Voice"), PlayerPrefs.GetFloat("Roar")));
    }

    [Fact]
    public void TheSameEffectSoundsAtMostTwiceEachHalfSecond()
    {
        SoundOn();
        // A one-second clip (44100 samples at 44100 Hz) goes straight into the clip cache.
        Singleton<ResManager>.Instance._sounds["SE/Hit"] = AudioClip.Create("Hit", 44100, 1, 44100, false);
        Frames(1, 0.125f);

        // Period one: a third play in the same frame is dropped, so the sound ends after 1 s.
        for (int i = 0; i < 3; i++) Music.PlaySound("SE/Hit");
        Frames(1, 0.125f);
        Music.PlaySound("SE/Hit");
        // 1 + 7 frames of 0.125 s is 1 s after the first pair. The fourth play, in the same half
        // second, must also have been dropped, or the sound would still run.
        Frames(7, 0.125f);
        Assert.False(Music.sound.isPlaying);

        // A later period allows two plays again, and the cap holds across its frames.
        Music.PlaySound("SE/Hit");
        Music.PlaySound("SE/Hit");
        Frames(1, 0.125f);
        // A third play one frame later in this period is dropped, so the sound stops exactly 8
        // frames (1 s) after the pair.
        Music.PlaySound("SE/Hit");
        Frames(6, 0.125f);
        Assert.True(Music.sound.isPlaying);
        Frames(1, 0.125f);
        Assert.False(Music.sound.isPlaying);
    }
}
