/*
 * Loading overlay that waits for the app controller's load-complete event. It then requests
 * GameView after 0.2 seconds and closes itself after another 0.5 seconds. The subscription made in
 * Setup is removed in OnHideStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scaffolding;
using Brararia;

public class LoadingView : AbstractView
{
    private BaseAppController _controller;
    public override void Setup (ViewManagerBase manager)
    {
        // Unity returns the first active BaseAppController it finds. With none in the scene this
        // is null and the next line throws.
        _controller = Object.FindObjectOfType<BaseAppController>();
        _controller.EventLoadComplete += HandleLoadComplete;   
        base.Setup(manager);

    }
    
    public override void OnShowStart (SObject data)
    {
        base.OnShowStart(data);
    }
    
    public override void OnShowComplete ()
    {
        base.OnShowComplete();
    }

    IEnumerator LoadItems()
    {
        yield return new WaitForSeconds(0.2f); 
        RequestView<GameView>(); 
        yield return new WaitForSeconds(0.5f); 
        RequestOverlayClose<LoadingView>(); 
    }

    void HandleLoadComplete ()
    {
        StartCoroutine(LoadItems());
    }
    
    public override void OnHideStart ()
    {
        _controller.EventLoadComplete -= HandleLoadComplete;    
        base.OnHideStart();
    }
    
    public override void OnHideComplete ()
    {
        base.OnHideComplete();
    }
}
