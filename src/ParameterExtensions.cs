/*
 * Adds typed get and set shortcuts for named parameters on an AIRuntimeController. Each one looks
 * up the parameter by name and casts it to the expected type, so a parameter of another type
 * throws at the cast. A missing name makes the getters return null or zero and the setters do
 * nothing.
 */
using UnityEngine;
using AISystem;

public static class ParameterExtensions
{
	public static GameObject GetGameObject(this AIRuntimeController controller, string name)
	{
		// The explicit cast passes a null lookup through, which becomes a null GameObject.
		var p = (GameObjectParameter)controller.GetParameter(name);
		return p != null ? p.Value : null;
	}

	public static float GetFloat(this AIRuntimeController controller, string name)
	{
        var p = (FloatParameter)controller.GetParameter(name);
        return p != null ? p.Value : 0f;
	}
	
	public static void SetFloat(this AIRuntimeController controller, string name, float value)
	{
		// An absent name is ignored, and no parameter is created here.
		var p = (FloatParameter)controller.GetParameter(name);
		
		if (p != null)
		{
			p.Value = value;
		}
	}

	public static int GetInt(this AIRuntimeController controller, string name)
	{
        var p = (IntParameter)controller.GetParameter(name);
        return p != null ? p.Value : 0;
	}
	
    public static void SetInt(this AIRuntimeController controller, string name, int value)
    {
        var p = (IntParameter)controller.GetParameter(name);
        
        if (p != null)
        {
            p.Value = value;
        }
    }
    
    public static void SetBool(this AIRuntimeController controller, string name, bool value)
    {
        var p = (BoolParameter)controller.GetParameter(name);
        
        if (p != null)
        {
            p.Value = value;
        }
    }

    public static void SetVector3(this AIRuntimeController controller, string name, Vector3 value)
    {
        var p = (Vector3Parameter)controller.GetParameter(name);

        if (p != null)
        {
            p.Value = value;
        }
    }

    /// <summary>
    /// Reads a float or int parameter as a float: a FloatParameter goes through GetFloat, and
    /// anything else goes through GetInt, whose cast accepts only IntParameter.
    /// </summary>
    public static float GetFloatOrInt(this AIRuntimeController controller, string name)
    {
        var r = controller.GetParameter(name);
        if (r != null)
        {
            if (r is FloatParameter)
                return controller.GetFloat(name);
            else
                return controller.GetInt(name);

        }
        // A missing name is logged and read as zero.
        Debug.Log("null");
        return 0f;
    }
}
