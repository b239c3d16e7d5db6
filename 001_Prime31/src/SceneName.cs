/*
 * Attribute holding a scene name, read back through GetName.
 */
using UnityEngine;

public class SceneName : System.Attribute
{
    public string _scene;

    public SceneName(string name)
    {
        _scene = name;
    }

    public string GetName()
    {
        return _scene;
    }
}
