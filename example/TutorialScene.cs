using System.Collections.Generic;
using UnityEngine;

// The objects of a tutorial scene: a run scene in TUTORIAL mode whose workshop manager waits switched off, with
// the tutorial manager (its panels, the centre mark and the workshop it shows after the dashes, empty and off
// until a course fills it), the key binding manager, and the trigger volumes of the steps added to it.
public class TutorialScene : RunScene
{
    public TutorialManagerScript Tutorial;
    public Animator Panels;
    public GameObject ShieldsWS;
    public RuntimeAnimatorController TutorialCamera;
    public List<TutorialWorkShopScript> Volumes = new List<TutorialWorkShopScript>();

    public TutorialScene MakeTutorial(GameplayManagerScript.Current_Game_Type type)
    {
        Make(type, GameplayManagerScript.Current_Game_Mode.TUTORIAL, 3);
        WSM.gameObject.SetActive(false);
        ShieldsWS = Go("ForceShieldsWS");
        ShieldsWS.SetActive(false);
        Transform center = Go("Center", LimitUp.parent, -4f).transform;
        Tutorial = Go("TutorialManager").AddComponent<TutorialManagerScript>();
        Tutorial._tutorialUIAnimator = Panels = Go("TutorialUI").AddComponent<Animator>();
        Tutorial._mainCameraAnimationController = TutorialCamera = new RuntimeAnimatorController();
        Tutorial._centerPosition = center;
        Tutorial._soloForceShieldsWS = ShieldsWS.transform;
        Host.SetField(GM, "_tutorialManager", Tutorial);
        Host.SetField(GM, "_keyBindingManager", Go("KeyBindingManager").AddComponent<KeyBindingManagerScript>());
        return this;
    }

    // The trigger volume of a step: a box across the band at the given height, under the given parent if any.
    public TutorialWorkShopScript Volume(TutorialWorkShopScript.TutorialWSStep step, float y, Transform parent = null)
    {
        GameObject go = Go("TutorialWS", parent, y);
        go.AddComponent<BoxCollider>().size = new Vector3(30f, 1f, 1f);
        TutorialWorkShopScript volume = go.AddComponent<TutorialWorkShopScript>();
        volume._currentStep = step;
        Volumes.Add(volume);
        return volume;
    }
}
