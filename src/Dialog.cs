/*
 * Defines the dialog button layouts and the choice a dialog reports back.
 */
using UnityEngine;

public class Dialog
{
    public enum Type
    {
        OK,
        YesNo,
    };

    public enum Result
    {
        None,
        Yes,
        No,
    }
}
