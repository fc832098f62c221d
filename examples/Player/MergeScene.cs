// The merge shooter's scene and prefabs: a board of walls with the blocks' base point and aim line,
// GameControl with its snapshot camera, the UI with score, guide, pause button and touch panel, and the
// Unit, ReliveView and SettlementView prefabs.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>
    /// The merge scene and its three prefab builders, called from Boot through the partial
    /// declaration.
    /// </summary>
    static partial void RegisterMerge()
    {
        SceneManager.Register("MergeScene", BuildMerge);
        Resources.Register("Prefabs/Unit", BuildUnit);
        Resources.Register("Prefabs/ReliveView", BuildReliveView);
        Resources.Register("Prefabs/SettlementView", BuildSettlementView);
    }

    static void BuildMerge()
    {
        // The board: the floor is the physics floor at y = 0; blocks move on it between x -2.5 and 2.5
        // and stop at the back wall, whose face is at z = 10.
        Wall("WallLeft", new Vector3(-3f, 0.5f, 5f), new Vector3(1f, 2f, 12f));
        // A width of 1 at x -3 puts the left wall from -3.5 to -2.5. This wall mirrors it, with
        // its inner face at 2.5. Both run along z from -1 to 11 (5 ± 6) and in y from -0.5 to 1.5.
        Wall("WallRight", new Vector3(3f, 0.5f, 5f), new Vector3(1f, 2f, 12f));
        // The back wall is 1 deep at z 10.5, so it spans 10 to 11. Being 7 wide, it reaches x -3.5
        // to 3.5, the side walls' outer faces.
        Wall("WallBack", new Vector3(0f, 0.5f, 10.5f), new Vector3(7f, 2f, 1f));

        var control = Go("GameControl", null, typeof(GameControl), typeof(Animation)).GetComponent<GameControl>();
        control.renderCamera = Go("RenderCamera", null, typeof(Camera)).GetComponent<Camera>();
        // A 512x512 texture with a 24-bit depth buffer is set as the camera's target, so the
        // camera draws into it rather than to the screen.
        control.rendertex = new RenderTexture(512, 512, 24);
        control.renderCamera.targetTexture = control.rendertex;
        control.basePoint = Go("BasePoint", null);
        // Blocks start from the base point, 1.5 along z and 0.5 up, with the back wall's face 8.5
        // further on.
        control.basePoint.transform.position = new Vector3(0f, 0.5f, 1.5f);
        control.virtualLine = Go("VirtualLine", null).transform;
        // The aim line sits just above the floor at y 0.01, half way along the board at z 5.
        control.virtualLine.position = new Vector3(0f, 0.01f, 5f);
        control.unitParent = Go("Units", null).transform;
        control.unitPrefab = Resources.Load<GameObject>("Prefabs/Unit");

        var canvas = Canvas("Canvas");
        // The touch panel covers the whole screen under the canvas and feeds TouchControl4 to
        // GameControl.
        var touch = UI("TouchPanel", canvas.transform, 0, 0, Screen.width, Screen.height);
        touch.AddComponent<Empty4Raycast>();
        control.touchControl = touch.AddComponent<TouchControl4>();
        // UIControl2 sits on the canvas itself. The Pause button calls its OnPauseButtonPressed.
        var ui = canvas.AddComponent<UIControl2>();
        ui.scoreText = Text("Score", canvas.transform, "0", 0, 520);
        ui.bestText = Text("Best", canvas.transform, "", 0, 460);
        ui.guideObj = UI("Guide", canvas.transform, 0, -300, 400, 200);
        Button("Pause", canvas.transform, ui, "OnPauseButtonPressed", -280, 560);
    }

    /// <summary>
    /// The scale acts as the wall's size: the BoxCollider is scaled by it.
    /// </summary>
    static void Wall(string name, Vector3 position, Vector3 size)
    {
        var wall = Go(name, null, typeof(BoxCollider));
        wall.transform.position = position;
        wall.transform.localScale = size;
    }

    static GameObject BuildUnit()
    {
        // The "unit" tag is set on every block. Unit's rigidbody field refers to the Rigidbody on
        // the same object, which has a drag of 0.5.
        var go = Go("Unit", null, typeof(Rigidbody), typeof(MeshRenderer), typeof(Unit));
        go.tag = "unit";
        var rb = go.GetComponent<Rigidbody>();
        rb.drag = 0.5f;
        go.GetComponent<Unit>().rigidbody = rb;
        return go;
    }

    /// <summary>
    /// A full-screen relive prompt. Its Watch and Refuse buttons call ReliveView by method name.
    /// </summary>
    static GameObject BuildReliveView()
    {
        var go = UI("ReliveView", null, 0, 0, Screen.width, Screen.height);
        var view = go.AddComponent<ReliveView>();
        Text("ReliveText", go.transform, "观看视频复活?", 0, 200);
        Button("Watch", go.transform, view, "OnWatchButtonPressed", 0, 0);
        Button("Refuse", go.transform, view, "OnRefuseButtonPressed", 0, -150);
        return go;
    }

    static GameObject BuildSettlementView()
    {
        var go = UI("SettlementView", null, 0, 0, Screen.width, Screen.height);
        var view = go.AddComponent<SettlementView2>();
        // The score panel is at y 300 with alpha 1. The 400x400 RawImage below it is handed to the
        // view as shortcutIcon.
        var panel = UI("ScorePanel", go.transform, 0, 300, 600, 300);
        Group(panel);
        view.scoreText = Text("ResultScore", panel.transform, "", 0, 50);
        view.bestText = Text("ResultBest", panel.transform, "", 0, -50);
        view.shortcutIcon = UI("Shortcut", go.transform, 0, -100, 400, 400).AddComponent<RawImage>();
        Button("Again", go.transform, view, "AgainAction", -150, -450);
        // The Home button calls the view's OnPauseButtonPressed.
        Button("Home", go.transform, view, "OnPauseButtonPressed", 150, -450);
        return go;
    }
}
