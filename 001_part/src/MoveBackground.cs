/*
 * Scrolls five named child layers for a parallax effect: adjustBg shifts each layer left by the
 * given amount times its own speed, then wraps its x back into the range from minus that layer's
 * limit up to 0.
 */
using UnityEngine;
using System;

[Serializable]
public class MoveBackground : MonoBehaviour
{
	Transform myTransform;	
	Transform[] bgLayer;
	/// <summary>
	/// The name, speed and limit arrays are matched by index and must stay the same length.
	/// </summary>
	String[] bgLayerName = {"bgMountain1","bgMountain2","bgMountain3", "cloud", "cloud2"};
	float[] layerSpeed = {0.3f,0.2f,0.15f, 0.4f, 1};
	int[] layerLimit = {1225,1300,1062, 2500, 3750};

    public virtual void Awake()
    {
        myTransform = transform;
		
		bgLayer = new Transform[bgLayerName.Length]; 
		for (int i=0; i < bgLayer.Length; i++)
			bgLayer[i] = myTransform.Find(bgLayerName[i]);
    }
	
	/// <summary>
	/// For bgMountain1 (speed 0.3, limit 1225), adjustBg(100) moves it 30 left; at x -1240 it wraps
	/// to -1240 % 1225 = -15, and a positive x has the limit subtracted.
	/// </summary>
	public virtual void adjustBg( float adjustNum )
    {
		for (var i=0; i < bgLayer.Length; i++) {
			Vector3 layerPos = bgLayer[i].localPosition;
			layerPos.x -= adjustNum*layerSpeed[i];
			bgLayer[i].localPosition = layerPos;
		}

        for (var i=0; i < bgLayer.Length; i++) {
			if (bgLayer[i].localPosition.x < -layerLimit[i]) {
				var newPos = bgLayer[i].localPosition;
		        newPos.x = bgLayer[i].localPosition.x % (layerLimit[i]); 
		        bgLayer[i].localPosition = newPos;
				} else if (bgLayer[i].localPosition.x > 0) {
					var newPos = bgLayer[i].localPosition;
	       			newPos.x = bgLayer[i].localPosition.x - (layerLimit[i]); 
	       			bgLayer[i].localPosition = newPos;
				};
			}
    }
}
