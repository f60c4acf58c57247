/*
 * Abstract Unity component that subclasses extend to test membership and list characters inside.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion


public abstract class AreaBase : MonoBehaviour
{
    public abstract bool IsInside( StageObject stageObject );
    /// <summary>
    /// The filter parameter defaults to null, so callers may omit it.
    /// </summary>
    public abstract List< Character > GetCharactersInside( Func< StageObject, StageObject, bool > filter = null );
}
