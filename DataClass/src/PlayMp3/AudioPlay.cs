/*
 * Plays sound files through SoundPlayer. AudioPlay walks a list of AudioModel entries by index:
 * Open loads the entry at the current index, and Play runs it on a background thread, raising
 * EventAudioPlayEnd only when playback returns without an exception. NextPlay moves to the next
 * entry, then opens and plays it. Open must come before Play, because Play does nothing while no
 * player is loaded. DealMusic plays a stream without using the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Threading;
using DataClass.Utils;

namespace DataClass.PlayMp3
{
    public delegate void PlayEnd();

    public class AudioModel
    {
        public string Path { get; set; }
        public string Id { get; set; }

        public AudioModel(string path, string id)
        {
            Path = path;
            Id = id;
        }
    }

    /// <summary>
    /// Plays one sound file, or a list of them one after another through NextPlay.
    /// EventAudioPlayEnd is raised when a file has played to its end.
    /// </summary>
    public class AudioPlay : IDisposable
    {
        readonly List<AudioModel> list;
        int index;
        SoundPlayer player;

        public event PlayEnd EventAudioPlayEnd;

        public AudioPlay(AudioModel audio) : this(new List<AudioModel> { audio })
        {
        }

        public AudioPlay(List<AudioModel> audios)
        {
            list = audios;
        }

        public void Open()
        {
            // Stops and releases the previous player before a new one is loaded. Once the index
            // has passed the end of the list, player stays null and any later Play does nothing.
            Dispose();
            player = null;
            if (index >= list.Count)
            {
                return;
            }
            try
            {
                player = new SoundPlayer(list[index].Path);
                player.Load();
            }
            catch (Exception ex)
            {
                player = null;
                LogHelper.AppendLog(ex);
            }
        }

        public void Play()
        {
            // Copied to a local so the thread works on the player it started with, even if Open or
            // NextPlay replaces the field in the meantime.
            SoundPlayer current = player;
            if (current == null)
            {
                return;
            }
            new Thread(() =>
            {
                try
                {
                    current.PlaySync();
                }
                catch (Exception ex)
                {
                    LogHelper.AppendLog(ex);
                    return;
                }
                // Raised on the playback thread, not the caller's, so a handler that touches
                // controls runs off the UI thread.
                EventAudioPlayEnd?.Invoke();
            }) { IsBackground = true }.Start();
        }

        public void NextPlay()
        {
            index++;
            Open();
            Play();
        }

        public void Closed()
        {
            player?.Stop();
        }

        public void Dispose()
        {
            Closed();
            player?.Dispose();
        }
    }

    public class DealMusic
    {
        public static void PlayMusic(Stream stream)
        {
            // Rewinds first so that a stream which has already been read plays from its start.
            stream.Position = 0;
            new SoundPlayer(stream).Play();
        }
    }
}
