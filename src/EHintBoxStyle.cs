/// <summary>
/// Style passed to CommonHintDlg.OpenHintBox; eStyle_Normal is its one value.
/// </summary>
public enum EHintBoxStyle
{
    eStyle_Normal
}
