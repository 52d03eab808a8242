/*
 * Drives a window's show transition with the Animation on the same GameObject: the "Show" clip
 * plays when showing starts, and "Hide" plays as soon as showing finishes.
 */
using UnityEngine;

namespace TimeManagerEngine
{
    public class LoadingPanel : wqWindowCustomClip
    {
        private Animation m_Animation;

        // Параметры для смены состояний
        private bool m_Show;
        private bool m_Hide;

        protected override void Awake()
        {
            base.Awake();
            m_Animation = GetComponent<Animation>();
        }

        protected override void OnStartShow()
        {
            m_Animation.Play("Show");
        }

        protected override void OnFinishShow()
        {
            m_Animation.Play("Hide");
        }
    }
}
