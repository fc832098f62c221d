/*
 * Runs the play loop: a table of sixteen power-of-two values with textures, a spawned unit the
 * player drags sideways and releases to launch forward, and a game over that offers relive or
 * settlement. TouchControl4 feeds release and drag events here. Each release launches the unit,
 * clears curUnit and respawns 0.2 s later. SetSkin records the highest value seen, and
 * GetRandomValue uses it to pick the next spawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Couples a tile value with its texture name and the texture loaded for it.
/// </summary>
public class TextureAbout
{
    public int value;
    public string name;
    public Texture  texture;

    public TextureAbout(int _value, string _name, Texture _texture)
    {
        value = _value;
        name = _name;
        texture = _texture;
    }
}

public class GameControl : MonoSingleton<GameControl>
{
    private int power = 20;
    private string unitName = "Unit";
    public bool isBegin;
    public bool isGameOver;
    public bool isRealGameOver;
    public Camera renderCamera;
    public RenderTexture rendertex;
    public Texture2D shortcutTexture;

    /// <summary>
    /// Filled in Start in ascending order, with index i holding 2^(i+1).
    /// </summary>
    private List<TextureAbout> textureAbouts = new List<TextureAbout>();
    /// <summary>
    /// Highest value reached so far, raised by SetSkin; it limits which values can spawn.
    /// </summary>
    private int maxValue = 2;
    private int topValue = 2;
    /// <summary>
    /// True from a launch until the new unit's spawn tween finishes; it blocks input and line
    /// tracking.
    /// </summary>
    private bool coolDown;
    private GameObject curUnit;
    private Vector3 virtualLinePos;
    public Transform virtualLine;
    public GameObject basePoint;
    public Transform unitParent;
    public GameObject unitPrefab;

    public TouchControl4 touchControl;

    /// <summary>
    /// The pool is emptied and reloaded before any unit spawns. The aiming line's home position is
    /// saved before the line is parked far off-screen.
    /// </summary>
    private void Start()
    {
        SimpleSingleton<UIManager>.Instance.CloseAll();
        Input.multiTouchEnabled = false;
        SimpleSingleton<CusSceneManager>.Instance.isLoading = false;

        renderCamera.gameObject.active = false;
        SimpleSingleton<GameObjPool2>.Instance.UnLoad();
        SimpleSingleton<GameObjPool2>.Instance.PreLoad();
        LoadClip();
        virtualLinePos = virtualLine.position;
        virtualLine.position = Vector3.left*10000f;
        isBegin = false;
        isGameOver = false;
        isRealGameOver = false;
        // Names come from the values: i = 0 gives 2 and "2", i = 12 gives 8192. The last three use
        // "16k", "32k" and "64k" instead.
        for (int i = 0; i < 16; i++)
        {
            float v = Mathf.Pow(2, i + 1);
            string path = v.ToString();
            if (i == 15)
            {
                path = "64k";
            }
            if (i == 14)
            {
                path = "32k";
            }

            if (i == 13)
            {
                path = "16k";
            }

            Texture texture = Resources.Load("images/" + path) as Texture;
            TextureAbout about = new TextureAbout((int) v, path, texture);
            textureAbouts.Add(about);
        }

        // Equals the table's last value, 65536; SetSkin clamps anything higher to it.
        topValue = (int) Mathf.Pow(2, 16);
        touchControl.RegisterCB(PointDownAction, PointUpAction, DragAction);
        CreatUnit();
    }

    public List<string> combineClips = new List<string>();

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            StartCoroutine(CaputareScreen(new Rect(104f,384f,512f,512f)));
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            StartCoroutine(CaputareScreen(new Rect(0f,0f,720f,1280f)));
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            StartCoroutine(CaputareScreen(new Rect(0f,0f,1920f,1080f)));
        }

        // The line follows the unit's x only while the unit is aimable and the run has not finally
        // ended.
        if (!coolDown && curUnit != null && !isRealGameOver)
        {
            virtualLine.position = new Vector3(curUnit.transform.position.x, virtualLinePos.y, virtualLinePos.z);
        }
    }

    /// <summary>
    /// Spawns from the pool at zero scale so the unit pops in. coolDown clears only when the
    /// sequence ends, about 0.28 s later, so input stays blocked until the unit is fully shown.
    /// </summary>
    private void CreatUnit()
    {
        curUnit = SimpleSingleton<GameObjPool2>.Instance.New(unitName, unitParent);
        curUnit.transform.localEulerAngles = Vector3.up*180f;
        curUnit.transform.position = basePoint.transform.position;
        curUnit.transform.localScale = Vector3.zero;
        virtualLine.localScale = new Vector3(1f,0f,1f);
        virtualLine.position = new Vector3(curUnit.transform.position.x, virtualLinePos.y, curUnit.transform.position.z);
        var targetPos = new Vector3(curUnit.transform.position.x, virtualLinePos.y, virtualLinePos.z);

        Sequence seq = DOTween.Sequence();
        seq.Append(curUnit.transform.DOScale(Vector3.one, 0.16f));
        seq.Append(virtualLine.DOScaleY(9, .12f));
        seq.Join(virtualLine.DOMove(targetPos,.12f));
        seq.OnComplete(() =>
        {
            coolDown = false;
        });
        // Each spawn takes a fresh id from the static counter, so a pooled object reused later
        // carries a different id.
        curUnit.GetComponent<Unit>().UnitID = id;
        curUnit.GetComponent<Unit>().SetData(GetRandomValue());
        id++;
    }

    private int constIndex;

    /// <summary>
    /// Picks a spawn value below the highest reached. Range's int upper bound is exclusive, so with
    /// maxValue 64 (index 5) the index drops to 3 and the result is 2, 4 or 8. While maxValue is 2
    /// the index stays 0 and the spawn is always 2; above the top entry it counts as the top.
    /// </summary>
    private int GetRandomValue()
    {
        var about = textureAbouts.Find((TextureAbout element) => { return element.value == maxValue; });
        int index = textureAbouts.Count - 1;
        if (about != null)
        {
            index = textureAbouts.IndexOf(about);
        }

        if (index > 3)
            index = index - 2;

        index = UnityEngine.Random.Range(0, index);

        constIndex++;

        return textureAbouts[index].value;
    }

    public static int id = 1;

    public void PointDownAction(PointerEventData eventData)
    {
    }

    public void PointUpAction(PointerEventData eventData)
    {
        if (curUnit == null || coolDown || isGameOver)
            return;
        // Only the first launch of a run hides the guide.
        if (!isBegin)
        {
            MonoSingleton<UIControl2>.Instance.BeginAction();
        }

        SoundController.Instance.PlaySe(SoundController.BoxShot2);

        isBegin = true;
        coolDown = true;
        virtualLine.localPosition = Vector3.left*10000f;
        curUnit.GetComponent<Unit>().MoveForward(power);
        // Dropping the reference keeps drag and release away from the launched unit. Invoke calls
        // CreatUnit by its name string, so renaming that method stops respawning without a compile
        // error.
        curUnit = null;
        Invoke("CreatUnit", 0.2f);
    }

    public void DragAction(PointerEventData eventData)
    {
        if (curUnit == null||coolDown || isGameOver)
            return;
        // Converts the horizontal pixel delta to world units, so a 100-pixel drag moves 1.2. A
        // move that would leave −2..2 is dropped whole, not clamped, so at x = 1.5 that drag does
        // nothing.
        float delta = eventData.delta.x * 0.012f;
        if (curUnit.transform.position.x + delta > 2f || curUnit.transform.position.x + delta < -2f)
        {
            return;
        }
        curUnit.transform.position += Vector3.right * delta;
    }

    /// <summary>
    /// maxValue is raised before the clamp, so it can pass 65536 while the texture stays at 64k.
    /// Smaller values must be in the table, or no entry is found.
    /// </summary>
    public void SetSkin(GameObject go, int value)
    {
        if (value > maxValue)
        {
            maxValue = value;
        }

        if (value > topValue)
        {
            value = topValue;
        }

        var about = textureAbouts.Find((TextureAbout element) => { return element.value == value; });

        go.GetComponent<MeshRenderer>().materials[0].SetTexture("_MainTex", about.texture);
    }

    public void BombAction()
    {
        if (curUnit != null)
        {
            curUnit.GetComponent<Unit>().SetBomb();
        }
    }

    /// <summary>
    /// Runs once per game over; a relive clears isGameOver so it can run again.
    /// </summary>
    public void GameOverAction()
    {
        if (isGameOver)
            return;
        isGameOver = true;

        Debug.Log("game is over");

        StartCoroutine(DelayGameOverAction());
    }

    IEnumerator DelayGameOverAction()
    {
        CopyScreen();

        yield return null;
        // A loaded rewarded video offers a relive. Otherwise the run ends at once with the end
        // animation and settlement.
        if (MonoSingleton<AdsManager>.Instance.IsRewardBasedVideoLoaded())
        {
            MonoSingleton<UIControl2>.Instance.DisplayRelive();
        }
        else
        {
            isRealGameOver = true;
            GetComponent<Animation>().Play();
            MonoSingleton<UIControl2>.Instance.DisplaySettlement();
        }
    }

    public void ReliveResult(bool state)
    {
        if (state)
        {
            isGameOver = false;
            // Works on a copy of the pool's live in-use list, so any change hiding makes to that
            // list cannot disturb the loop. Units with z below 6 are hidden, except the current
            // one.
            List<GameObject> gos = new List<GameObject>();
            gos.AddRange(SimpleSingleton<GameObjPool2>.Instance.GetUsingListByName("Unit"));
            for (int i = 0; i < gos.Count; i++)
            {
                var unit = gos[i].GetComponent<Unit>();
                if (gos[i].transform.position.z < 6f && curUnit != gos[i])
                {
                    unit.Hide();
                }
            }
        }
        else
        {
            isRealGameOver = true;
            GetComponent<Animation>().Play();
            MonoSingleton<UIControl2>.Instance.DisplaySettlement();
        }
    }

    public void PlayClip()
    {
        var ranVal = UnityEngine.Random.Range(0, combineClips.Count);
        SoundController.Instance.PlaySe(combineClips[ranVal]);
    }

    /// <summary>
    /// Appends the five names, so each call adds another five entries.
    /// </summary>
    public void LoadClip()
    {
        string[] clips = new[]
        {
            "Rising Combo Hit 01", "Rising Combo Hit 02", "Rising Combo Hit 03", "Rising Combo Hit 04",
            "Rising Combo Hit 05"
        };
        for (int i = 0; i < clips.Length; i++)
        {
            combineClips.Add(clips[i]);
        }
    }

    private AudioClip hitClip;

    /// <summary>
    /// Renders the dedicated camera once into its target texture and copies the result into a new
    /// Texture2D of the same size.
    /// </summary>
    public void CopyScreen()
    {
        renderCamera.gameObject.active = true;
        renderCamera.Render();
        var renderT = renderCamera.targetTexture;
        int width = renderT.width;
        int height = renderT.height;

        // A new texture is made on each game over, the previous one destroyed; the results
        // screen reads it from shortcutTexture.
        if (shortcutTexture != null)
            Destroy(shortcutTexture);
        shortcutTexture = new Texture2D(width,height, TextureFormat.ARGB32, false);
        // ReadPixels reads from the active render texture, so setting it here makes the copy come
        // from the camera's target rather than the screen.
        RenderTexture.active = renderT;
        shortcutTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        shortcutTexture.Apply();
    }

    /// <summary>
    /// Waits for end of frame so the screen is fully drawn before reading. The rect is in screen
    /// coordinates, and the PNG is saved as 1.png under the data path, replacing the last capture.
    /// </summary>
    IEnumerator CaputareScreen(Rect rect)
    {
       yield return new WaitForEndOfFrame();
       
       int width = (int) rect.width;
       int height = (int) rect.height;
       Texture2D texture = new Texture2D(width, height);
       texture.ReadPixels(rect,0,0);
       texture.Apply();
       
       byte[] bytes = texture.EncodeToPNG();
       Destroy(texture);
       System.IO.File.WriteAllBytes(Application.dataPath + "/1.png", bytes);
    }
}
