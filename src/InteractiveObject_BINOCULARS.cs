/*
 * Zooms every camera in Cameras.AllCameras while the UseItem key is held, then zooms back out on
 * release. UseEvent starts ZoomView, which runs until the key is released and then chains ZoomOut;
 * beingUsed blocks a second use until ZoomOut restores the starting field of view captured in
 * Start.
 */
using UnityEngine;
using System.Collections;

public class InteractiveObject_BINOCULARS : InteractiveObject 
{
    [SerializeField]
	private int zoomFOV = 35;
    [SerializeField]
	private float ZoomInSpeed = 300f;
    [SerializeField]
	private float ZoomOutSpeed = 300f;
    
	private float initFOV;
	private bool beingUsed;

    private Camera[] _cameras;

	protected override void Start ()
	{
	    _cameras = Cameras.AllCameras;
		initFOV = Cameras.Main.fieldOfView;
		base.Start();
	}

	protected override void UseEvent()
	{
	    if (beingUsed)
	        return;

	    beingUsed = true;
        base.UseEvent();

		StartCoroutine (ZoomView ());
	}

	private IEnumerator ZoomView()
	{
		bool zoomedIn = false;

		while (CInput.GetKey("UseItem"))
		{
			if(!zoomedIn)
			{
			    foreach (Camera cam in _cameras)
			    {
			        // Each frame lowers the field of view by ZoomInSpeed times frame time, clamped
			        // to zoomFOV..initFOV; from 60 at 300 per second and 60 fps it drops 5 per
			        // frame, reaching 35 after five frames.
			        if (cam.fieldOfView > zoomFOV)
			            cam.fieldOfView = Mathf.Clamp(cam.fieldOfView -= ZoomInSpeed * Time.deltaTime, zoomFOV, initFOV);
			        else
			        {
			            cam.fieldOfView = zoomFOV;
			            zoomedIn = true;
			        }
			    }
			}
			
			yield return null;
		}

		StartCoroutine (ZoomOut ());
	}
	
	private IEnumerator ZoomOut()
	{
		bool zoomedOut = false;

		while (!zoomedOut)
		{
		    foreach (Camera cam in _cameras)
		    {
		        if (cam.fieldOfView < initFOV)
		            cam.fieldOfView = Mathf.Clamp(cam.fieldOfView += ZoomOutSpeed * Time.deltaTime, zoomFOV, initFOV);
		        else
		        {
		            cam.fieldOfView = initFOV;
		            zoomedOut = true;
		        }
		    }

		    yield return null;
		}
		
		beingUsed = false;
	}
}
