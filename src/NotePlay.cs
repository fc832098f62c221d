using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A falling tile. It asks SongManager for the next note once its top is on screen and falls at
/// SongManager.Speed while playing. A tap through its TouchControl starts play, scores, moves the
/// stars on and plays its notes; a tile that passes the bottom line untapped ends the game.
/// </summary>
public class NotePlay : MonoBehaviour
{
    public Image image;
    public TouchControl touch;

    public int idx_sidebyside;
    public NotePlay sideNP;
    public NotePlay fatherNP;
    public SongModel.NoteModel propModel;
    public SongModel.NoteModel noteModel;
    public int idx_in_notes;

    private bool isSingle;
    private bool isFinal;
    private bool asked;
    private bool tapped;
    private bool recorded;
    private bool registered;

    private Transform _tran;

    public Transform tran
    {
        get
        {
            if (_tran == null)
            {
                _tran = transform;
            }
            return _tran;
        }
    }

    private RectTransform _rtran;

    public RectTransform rtran
    {
        get
        {
            if (_rtran == null)
            {
                _rtran = GetComponent<RectTransform>();
            }
            return _rtran;
        }
    }

    public Vector2 sizeDelta
    {
        get { return rtran.sizeDelta; }
    }

    public void UniqueAction(bool _single)
    {
        isSingle = _single;
    }

    public void Reset(SongModel.NoteModel _self, SongModel.NoteModel _sense, Vector2 _size, NotePlay _pre, int _rows)
    {
        noteModel = _self;
        propModel = _sense;
        fatherNP = _pre;
        rtran.sizeDelta = _size;
        image.color = Color.black;
        asked = false;
        tapped = false;
        recorded = false;
        isFinal = false;
    }

    //touch and game-over callbacks are registered once per pooled object
    public void OnlyOnceAction()
    {
        if (registered)
        {
            return;
        }

        registered = true;
        touch.RegisterCB(OnDown, null);
        SimpleSingleton<SongRuntimeManager>.Instance.RegisterGameOverCB(null, OnConfirm, null);
    }

    private void OnDestroy()
    {
        SimpleSingleton<SongRuntimeManager>.Instance.UnRegisterGameOverCB(null, OnConfirm, null);
    }

    /// <summary>
    /// Numbers the tile among the song's notes. A pair's first tile is recorded again when its
    /// partner comes and keeps its number; a helper tile is never recorded and asks for no note.
    /// </summary>
    public void Record()
    {
        if (recorded)
        {
            return;
        }

        recorded = true;
        idx_in_notes = ++SongManager.IndexInAllNotes;
    }

    //the chart's last note: its tap ends a guide song or starts the next loop; a tile already
    //tapped does so as soon as it is marked
    public void ExteralInvokeFinish()
    {
        isFinal = true;
        if (tapped)
        {
            Finish();
        }
    }

    private void Finish()
    {
        SongManager _sm = SongManager.instance;
        if (_sm.isInGuide)
        {
            _sm.GameOver(SongOverType.End);
        }
        else
        {
            _sm.EndLessAction(true);
        }
    }

    private void Update()
    {
        SongManager _sm = SongManager.instance;
        DisplayFrame _df = SongManager.displayFrame;
        // Every tile finishes the fall of the frame in which the game ended, so the column keeps
        // its rows.
        if (_sm.SPE == SongPhase.PLAYING || _sm.theFrameOfGameOver == Time.frameCount)
        {
            rtran.anchoredPosition -= new Vector2(0, _sm.Speed * Time.deltaTime);
        }

        float _y = rtran.anchoredPosition.y;
        if (recorded && !asked && _y + sizeDelta.y <= _df.height)
        {
            asked = true;
            _sm.DisplayNextNote(this);
        }

        if (_sm.SPE != SongPhase.PLAYING)
        {
            return;
        }

        if (!tapped && _sm.isSongAutoDisplay && _y <= _df.BornInY[1])
        {
            OnDown(new Vector3(rtran.anchoredPosition.x, _y, 0));
        }

        if (!tapped && _y < _df.BornInY[1])
        {
            OverStep();
        }
        else if (tapped && _y + sizeDelta.y < _df.BornInY[1])
        {
            GameObjPool2.Instance.Store(gameObject.name, gameObject);
        }
    }

    private void OnDown(Vector3 _pos)
    {
        SongManager _sm = SongManager.instance;
        if (tapped || _sm.SPE == SongPhase.OVER)
        {
            return;
        }

        tapped = true;
        image.color = isSingle ? new Color(0.8f, 0.8f, 0.8f) : new Color(0.5f, 0.7f, 1f);
        _sm.ReAgain();
        // A name starting with '#' is a blank tile; in MP3 mode the recording is the music.
        if (!SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 && !noteModel.VerseNameStr.StartsWith("#"))
        {
            foreach (string _name in noteModel.VerseNames)
            {
                SoundController.Instance.PlaySe(_name);
            }
        }

        _sm.RealTimeRefreshCore(_pos, 1, false, true);
        _sm.SetStarState(idx_in_notes, false, false);
        _sm.CalcMP3Core(rtran.anchoredPosition.y);
        if (isFinal)
        {
            Finish();
        }
    }

    private void OverStep()
    {
        SongManager _sm = SongManager.instance;
        _sm.mp3StartNoteIdx = idx_in_notes;
        _sm.GameOver(SongOverType.OverStep);
        // The board moves back up over upCnt frames until this tile sits a row above the line.
        _sm.upCnt = 20;
        _sm.upLen = (_sm.spriteHeight - rtran.anchoredPosition.y) / _sm.upCnt;
        StartCoroutine(UpBoard());
    }

    private IEnumerator UpBoard()
    {
        SongManager _sm = SongManager.instance;
        for (int i = 0; i < _sm.upCnt; i++)
        {
            for (int c = 0; c < _sm.noteParent.childCount; c++)
            {
                NotePlay _np = _sm.noteParent.GetChild(c).GetComponent<NotePlay>();
                if (_np != null && _np.gameObject.activeSelf)
                {
                    _np.rtran.anchoredPosition += new Vector2(0, _sm.upLen);
                }
            }
            yield return null;
        }

        image.color = Color.red;
        _sm.shakeOver = true;
    }

    //a confirmed game over takes the tile off the board
    private void OnConfirm()
    {
        StopAllCoroutines();
        GameObjPool2.Instance.Store(gameObject.name, gameObject);
    }
}
