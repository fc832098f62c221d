/*
 * Turns a song's text note data into per-note models and timing. A SongModel holds chapters, each
 * chapter holds periods, and a period's main string lists verse notes as comma-separated
 * name[letters] segments, while its second string lists chorus segments in the same form. Building
 * a period's note list makes one NoteModel per verse segment, then lays the chorus segments over
 * those notes in order, cutting any that run past a note's end. Duration letters map to powers of
 * two through ConvertDurationType, and GetDurationStr writes a count back as letters.
 * RefreshNoteTime then walks every note of every chapter to give each a start time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SongModel
{
    /// <summary>
    /// Chapters are read in list order, and RefreshNoteTime carries its running time from one
    /// chapter into the next.
    /// </summary>
    public List<SongDetail> chapters = new List<SongDetail>();

    /// <summary>
    /// One chapter: its periods plus tempo fields, where baseBeats sets the unit length
    /// RefreshNoteTime uses for this chapter's notes.
    /// </summary>
    [System.Serializable]
    public class SongDetail
    {
        public List<SongPeriod> periods = new List<SongPeriod>();
        public int bpm;
        public string beats;
        public int baseBeats;
        public int length;// 播放器内参考字段

        /// <summary>
        /// Builds every period's notes from its text, then sets main and second to null, so it must
        /// run after those strings are loaded, and the text is gone for any later rebuild.
        /// </summary>
        public void Init()
        {
            foreach (var o in periods)
            {
                o.Init();
                o.main = null;
                o.second = null;
            }
        }

        /// <summary>
        /// -1 means not yet counted; the total is summed on first read and then kept, so notes
        /// added later are not reflected, and a chapter with no notes caches 0.
        /// </summary>
        private int _notecnt = -1;
        public int noteCnt
        {
            get
            {
                if (_notecnt == -1)
                {
                    _notecnt = 0;
                    foreach (var o in periods)
                    {
                        // Reading NoteModelList here builds a period's notes on demand if Init has
                        // not run yet, but without setting that period's length.
                        _notecnt += o.NoteModelList.Count;
                    }
                }
                return _notecnt;
            }
        }
    }

    /// <summary>
    /// One period of a chapter: main holds verse segments such as a[L],b[M], and second holds
    /// chorus segments in the same name[letters] form.
    /// </summary>
    [System.Serializable]
    public class SongPeriod
    {
        public string main;
        public string second;
        /// <summary>
        /// Sum of the period's verse note durations; only Init fills it, and the NoteModelList
        /// getter does not touch it.
        /// </summary>
        public int length;
        /// <summary>
        /// Init rebuilds only a null or empty list and the getter only a null one, so a list
        /// restored from serialized data is used as it is.
        /// </summary>
        public List<NoteModel> _NoteModelList;

        public void Init()
        {
            // Reset before the rebuild check, so a period whose list is already filled ends with
            // length 0.
            length = 0;
            if (_NoteModelList == null || _NoteModelList.Count == 0)
            {
                // noteIndex is the verse note being filled, dur the chorus position from that
                // note's start, and oldChorusPos where the current chorus segment began in it.
                int noteIndex = 0;
                int dur = 0;
                int oldChorusPos = 0;
                _NoteModelList = new List<NoteModel>();
                // Spaces are removed so a segment like a [L] parses the same as a[L].
                main = main.Replace(" ", "");
                //verseNames
                var verseSegmentArr = main.Split(',');
                if (verseSegmentArr != null && verseSegmentArr.Length > 0)
                {
                    foreach (var o in verseSegmentArr)
                    {
                        // Splitting on both brackets turns a[L] into a, L and an empty part, so
                        // index 0 is the name and index 1 the duration letters; a segment without
                        // a bracket gives one part and is skipped.
                        var verseSegment = o.Split('[', ']');
                        if (verseSegment.Length >= 2)
                        {
                            var nm = new NoteModel();
                            nm.VerseNameStr = verseSegment[0];
                            nm.VerseDurStr = verseSegment[1];

                            _NoteModelList.Add(nm);
                            length += nm.VerseDur;
                        }
                    }
                }

                //chorus
                second = second.Replace(" ", "");
                var chorusSegmentArr = second.Split(',');
                if (chorusSegmentArr != null && chorusSegmentArr.Length > 0)
                {
                    foreach (var o in chorusSegmentArr)
                    {
                        // Empty pieces, such as from an empty second string or a trailing comma,
                        // are skipped.
                        if (string.IsNullOrEmpty(o))
                            continue;
                        var chorusSegment = o.Split('[', ']');
                        var chorusName = chorusSegment[0];
                        var chorusStr = chorusSegment[1];

                        // A name in parentheses loses its first and last characters, so (ab)
                        // becomes ab.
                        if (chorusName.Contains("("))
                        {
                            chorusName = chorusName.Substring(1, chorusName.Length - 2);
                        }
                        oldChorusPos = dur;

                        // Each chorus segment starts on the verse note at noteIndex, and that
                        // note's three chorus lists each gain one entry, kept parallel by every
                        // branch below.
                        NoteModel nm = _NoteModelList[noteIndex];
                        nm.ChorusNames.Add(chorusName);//和声名
                        nm.ChorusPoss.Add(dur);//position from dur to dur2 的时候start position是dur

                        for (int i = 0; i < chorusStr.Length; i++)
                        {
                            dur += ConvertDurationType(chorusStr[i]);
                        }

                        // Example: verse a[M] (4) then b[L] (8), chorus x[L] (8): x starts at 0 on
                        // a, dur reaches 8 which is at least 4, so a gets length 4, dur drops to
                        // 4, and the loop below gives b an empty piece from 0 to 4, so the next
                        // chorus segment starts at 4 on b.
                        if (nm.VerseDur <= dur)
                        {//该音符的和声结束，移到下一个主唱音符
                            // Only the part up to this note's end is counted in this note.
                            nm.ChorusLens.Add(nm.VerseDur - oldChorusPos);
                            dur -= nm.VerseDur;
                            noteIndex++;
                            // Chorus time past the last verse note is dropped and the remaining
                            // chorus segments are not read.
                            if (noteIndex >= _NoteModelList.Count)
                            {
                                break;
                            }
                            oldChorusPos = 0;
                            // The leftover overflow covers following notes: each note it fully
                            // covers gets an empty piece of its whole length, and the first note
                            // longer than the leftover gets an empty piece from 0 to dur and
                            // becomes the current note.
                            for (int i = noteIndex; i < _NoteModelList.Count; i++)
                            {
                                if (_NoteModelList[i].VerseDur > dur)
                                {//不需跳下一音符
                                    noteIndex = i;
                                    AddEmpty(_NoteModelList[i], oldChorusPos, dur);
                                    break;
                                }
                                AddEmpty(_NoteModelList[i], oldChorusPos, _NoteModelList[i].VerseDur);
                                dur -= _NoteModelList[i].VerseDur;
                                noteIndex = i + 1;
                            }
                            if (noteIndex >= _NoteModelList.Count)
                            {
                                break;
                            }

                            continue;//下一音符，继续处理和声片段
                        }

                        // The segment ended inside this note, so its length runs from where it
                        // began. Example: a[L] (8) with chorus x[M],y[M]: x gets position 0 and
                        // length 4 here, then y reaches 8 and takes the branch above with position
                        // 4 and length 4.
                        nm.ChorusLens.Add(dur - oldChorusPos);//在本音符完成和声
                    }
                }
            }
        }
        /// <summary>
        /// Builds the notes on first read by the same parsing as Init but leaves length alone; once
        /// Init has run the list is non-null and is returned as it is.
        /// </summary>
        public List<NoteModel> NoteModelList
        {
            get
            {
                if (_NoteModelList == null)
                {
                    int noteIndex = 0;
                    int dur = 0;
                    int oldChorusPos = 0;
                    _NoteModelList = new List<NoteModel>();
                    main = main.Replace(" ", "");
                    //verseNames
                    var verseSegmentArr = main.Split(',');
                    if (verseSegmentArr != null && verseSegmentArr.Length > 0)
                    {
                        foreach (var o in verseSegmentArr)
                        {
                            var verseSegment = o.Split('[', ']');
                            if (verseSegment.Length >= 2)
                            {
                                var nm = new NoteModel();
                                nm.VerseNameStr = verseSegment[0];
                                nm.VerseDurStr = verseSegment[1];

                                _NoteModelList.Add(nm);
                            }
                        }
                    }

                    //chorus
                    second = second.Replace(" ", "");
                    var chorusSegmentArr = second.Split(',');
                    if (chorusSegmentArr != null && chorusSegmentArr.Length > 0)
                    {
                        foreach (var o in chorusSegmentArr)
                        {
                            if (string.IsNullOrEmpty(o))
                                continue;
                            var chorusSegment = o.Split('[', ']');
                            var chorusName = chorusSegment[0];
                            var chorusStr = chorusSegment[1];

                            if (chorusName.Contains("("))
                            {
                                chorusName = chorusName.Substring(1, chorusName.Length - 2);
                            }

                            oldChorusPos = dur;

                            NoteModel nm = _NoteModelList[noteIndex];
                            nm.ChorusNames.Add(chorusName);//和声名
                            nm.ChorusPoss.Add(dur);//position from dur to dur2 的时候start position是dur

                            for (int i = 0; i < chorusStr.Length; i++)
                            {//音符的波谱
                                dur += ConvertDurationType(chorusStr[i]);
                            }

                            if (nm.VerseDur <= dur)
                            {//该音符的和声结束，移到下一个主唱音符
                                nm.ChorusLens.Add(nm.VerseDur - oldChorusPos);//该和声片段的长度
                                dur -= nm.VerseDur;
                                noteIndex++;
                                if (noteIndex >= _NoteModelList.Count)
                                {
                                    break;
                                }
                                oldChorusPos = 0;
                                for (int i = noteIndex; i < _NoteModelList.Count; i++)
                                {
                                    if (_NoteModelList[i].VerseDur > dur)
                                    {//不需跳下一音符，对该音符扩充，使和声行与主唱行持平
                                        noteIndex = i;
                                        AddEmpty(_NoteModelList[i], oldChorusPos, dur);
                                        break;
                                    }
                                    AddEmpty(_NoteModelList[i], oldChorusPos, _NoteModelList[i].VerseDur);//该音符大小小于该和声阶段剩余的，直接扩充全长
                                    dur -= _NoteModelList[i].VerseDur;
                                    noteIndex = i + 1;
                                }
                                if (noteIndex >= _NoteModelList.Count)
                                {
                                    break;
                                }

                                continue;//下一音符，继续处理和声片段
                            }

                            nm.ChorusLens.Add(dur - oldChorusPos);//该和声片段长度小于该音符长度，在本音符完成和声
                        }
                    }
                }
                return _NoteModelList;
            }
        }

        /// <summary>
        /// Appends a filler chorus piece named empty from _startPos to _dur, keeping the three
        /// chorus lists parallel; a zero span adds nothing, as with AddEmpty(n, 0, 0) when overflow
        /// ends exactly on a note boundary.
        /// </summary>
        public void AddEmpty(NoteModel _nm, int _startPos, int _dur)
        {
            if (_dur - _startPos == 0)
            {
                return;
            }
            _nm.ChorusNames.Add("empty");//和声名
            _nm.ChorusPoss.Add(_startPos);//position from dur to dur2 的时候start position是dur
            _nm.ChorusLens.Add(_dur - _startPos);//该和声片段的长度
        }
    }

    /// <summary>
    /// Maps one duration letter to units, doubling from O=1 up to G=256; any other character counts
    /// as 0, so stray characters add nothing. Example: LM gives 8+4 = 12.
    /// </summary>
    public static int ConvertDurationType(char ch)
    {
        switch (ch)
        {
            case 'O':
                return 1;
            case 'N':
                return 2;
            case 'M':
                return 4;
            case 'L':
                return 8;
            case 'K':
                return 16;
            case 'J':
                return 32;
            case 'I':
                return 64;
            case 'H':
                return 128;
            case 'G':
                return 256;
            default: return 0;
        }
    }

    /// <summary>
    /// Total notes over all chapters, summed on first read and cached; each chapter's count is
    /// cached too, so later note changes are not reflected.
    /// </summary>
    private int _notecnt = -1;
    public int noteCnt
    {
        get
        {
            if (_notecnt == -1)
            {
                _notecnt = 0;
                foreach (var o in chapters)
                {
                    _notecnt += o.noteCnt;
                }
            }
            return _notecnt;
        }
    }

    public int id;
    public string name;
    public string author;

    public int length;//播放器参考字段
    /// <summary>
    /// Set by the first RefreshNoteTime call; nothing in this class clears it.
    /// </summary>
    private bool refresh;

    /// <summary>
    /// Resets length to 0 and builds the notes of every chapter in order.
    /// </summary>
    public void Init()
    {
        length = 0;
        foreach (var o in chapters)
        {
            o.Init();
        }
    }

    /// <summary>
    /// Sets each note's start time once only; later calls do nothing even if _speed changes. Time
    /// is the earlier notes' units, each × (2/its chapter's baseBeats), × _single_height / _speed.
    /// Example: baseBeats 4, 8 units before the note, height 100, speed 50 gives 8×0.5×100/50 = 8.
    /// </summary>
    public void RefreshNoteTime(float _speed, float _single_height)
    {
        if (refresh == true)
        {
            return;
        }

        refresh = true;

        float tempCnt = 0;
        float tempTime = 0;
        foreach (var o in chapters)
        {
            // tempCnt carries on across chapters; each note's units count at its own chapter's
            // unit length.
            tempTime = 1 / (o.baseBeats * 0.5f);
            foreach (var v in o.periods)
            {
                foreach (var w in v.NoteModelList)
                {
                    w.time = tempCnt * _single_height / _speed;
                    tempCnt += w.VerseDur * tempTime;
                }
            }
        }
    }

    /// <summary>
    /// Reverses ConvertDurationType: one G per full 256, then at most one letter for each lower
    /// power of two, largest first. Example: 300 gives G (44 left), J (12 left), L (4 left), M, so
    /// GJLM. Zero or less returns null.
    /// </summary>
    public static string GetDurationStr(int duration)
    {
        string result = null;
        while (duration >= 256)
        {
            duration -= 256;
            result += "G";
        }

        if (duration / 128 == 1)
        {
            duration -= 128;
            result += "H";
        }

        if (duration / 64 == 1)
        {
            duration -= 64;
            result += "I";
        }

        if (duration / 32 == 1)
        {
            duration -= 32;
            result += "J";
        }

        if (duration / 16 == 1)
        {
            duration -= 16;
            result += "K";
        }

        if (duration / 8 == 1)
        {
            duration -= 8;
            result += "L";
        }

        if (duration / 4 == 1)
        {
            duration -= 4;
            result += "M";
        }

        if (duration / 2 == 1)
        {
            duration -= 2;
            result += "N";
        }

        if (duration == 1)
        {
            duration -= 1;
            result += "O";
        }
        return result;
    }

    /// <summary>
    /// One verse note. ChorusNames, ChorusPoss and ChorusLens are parallel: entry k gives a chorus
    /// piece's name, its start within the note and its length, in duration units; time is filled by
    /// RefreshNoteTime.
    /// </summary>
    [System.Serializable]
    public class NoteModel
    {
        public string VerseNameStr;
        public string VerseDurStr;
        public int StartLength;
        public float time;

        public List<string> ChorusNames = new List<string>();
        public List<int> ChorusPoss = new List<int>();
        public List<int> ChorusLens = new List<int>();

        private int _verseDur = -1;
        /// <summary>
        /// Sum of VerseDurStr's letter values, computed on first read and cached with -1 as not yet
        /// counted, so a later change to VerseDurStr is not seen.
        /// </summary>
        public int VerseDur
        {
            get
            {
                if (_verseDur == -1)
                {
                    _verseDur = 0;
                    for (int i = 0; i < VerseDurStr.Length; i++)
                    {
                        _verseDur += ConvertDurationType(VerseDurStr[i]);
                    }
                }
                return _verseDur;
            }
        }

        private string[] _verseNames;
        /// <summary>
        /// On first read strips surrounding parentheses from VerseNameStr itself, then splits on
        /// &amp;, so (a&amp;b) gives a and b; the stripped string stays in VerseNameStr.
        /// </summary>
        public string[] VerseNames
        {
            get
            {
                if (_verseNames == null)
                {
                    if (VerseNameStr.Contains("("))
                    {
                        VerseNameStr = VerseNameStr.Substring(1, VerseNameStr.Length - 2);
                    }
                    _verseNames = VerseNameStr.Split('&');
                }
                return _verseNames;
            }
        }

        /// <summary>
        /// True when the name contains empty or mute anywhere as a substring.
        /// </summary>
        public bool isVerseNull
        {
            get
            {
                return VerseNameStr.Contains("empty") || VerseNameStr.Contains("mute");
            }
        }

        /// <summary>
        /// True unless some chorus piece's name contains neither empty nor mute; a note with no
        /// chorus pieces counts as null.
        /// </summary>
        public bool isChorusNull
        {
            get
            {
                bool result = true;
                for (int i = 0; i < ChorusNames.Count; i++)
                {
                    if (!ChorusNames[i].Contains("empty") && !ChorusNames[i].Contains("mute"))
                    {
                        result = false;
                        break;
                    }
                }
                return result;
            }
        }
    }
}
