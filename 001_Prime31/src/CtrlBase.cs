/*
 * Gives subclasses a car and scene, plus a challenge only through the three-argument constructor;
 * otherwise challenge stays null.
 */
using UnityEngine;

public class CtrlBase
{
    protected DunsfoldScene scene;
    protected DunsCar car;
    protected Challenge challenge;

    public CtrlBase(DunsCar _car, DunsfoldScene _scene)
    {
        car = _car;
        scene = _scene;
    }

    public CtrlBase(DunsCar _car, DunsfoldScene _scene, Challenge _challenge)
    {
        car = _car;
        scene = _scene;
        challenge = _challenge;
    }
}
