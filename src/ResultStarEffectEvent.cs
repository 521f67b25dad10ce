/*
 * Plays the kira sound effect whenever an animation event calls OnStarSE.
 */
using UnityEngine;

// リザルトシーンでアニメーターから参照されるイベントの処理
public class ResultStarEffectEvent : MonoBehaviour 
{
	public void OnStarSE()
    {
        Sound.player.Play("kira");
    }
}
