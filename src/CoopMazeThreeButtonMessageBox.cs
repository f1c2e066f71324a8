/*
 * Three-button message box: left returns 2, middle returns 1 and right cancels.
 */
using UnityEngine;


public class CoopMazeThreeButtonMessageBox : UIMessageBox
{
    public StringIDLabel labelTitle;

    void OnClickLeft()
    {
        Return(2);
    }

    void OnClickMiddle()
    {
        Return(1);
    }

    void OnClickRight()
    {
        Cancel();
    }

}
