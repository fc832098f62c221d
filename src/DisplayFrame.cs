using UnityEngine;

/// <summary>
/// The play frame: width x height canvas units split into lanes and four rows. Positions in it
/// are measured from its lower-left corner.
/// </summary>
public class DisplayFrame
{
    public int width;
    public int height;
    public int passCnt;
    public int singleWidth;
    public int singleHeight;
    //lane centres; birth heights: [0] the top edge, [1] the bottom edge
    public float[] BornInX;
    public float[] BornInY;
    public float[] RectToScreenScaleFactor;
    public Vector3 frameBasePosRelativeLB;
    public Vector2 scaleRateToReference;

    public DisplayFrame(int _width, int _height, int _passCnt, Vector3 _center, float[] _scale)
    {
        width = _width;
        height = _height;
        passCnt = _passCnt;
        singleWidth = _width / _passCnt;
        singleHeight = _height / 4;
        BornInX = new float[_passCnt];
        for (int i = 0; i < _passCnt; i++)
        {
            BornInX[i] = (i + 0.5f) * singleWidth;
        }

        BornInY = new float[] {_height, 0};
        RectToScreenScaleFactor = _scale;
        // The frame is centred on the screen point _center; its corner is kept in canvas units.
        frameBasePosRelativeLB = new Vector3(_center.x * _scale[0] - _width * 0.5f,
            _center.y * _scale[1] - _height * 0.5f, 0);
    }
}
