/*
 * Forwards pointer input from a UI rectangle that displays a camera's render texture into that
 * camera's view. Each pointer position is mapped through the rectangle into the target camera's
 * screen space. Drags go to every registered drag listener, while clicks are raycast into the 3D
 * scene and delivered only to hit colliders whose listener is registered. Initialize must run
 * before any listener call or event because it creates the lists, and a click outside the
 * rectangle or after Shutdown invokes the dismiss callback.
 */
using Jalrivia.Shared.Base;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalrivia.GameSystem.UI
{
    public class RenderTextureGUIController : BaseMonoBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        private Camera SourceCamera = null;
        private Camera TargetCamera = null;
        private RectTransform SourceRectTransform = null;
        private Action OnDismissCallback = null;

        /// <summary>
        /// Each click's raycast collects at most five hits; any further hits along the ray are
        /// ignored.
        /// </summary>
        private RaycastHit[] HitBuffer = new RaycastHit[5];
        /// <summary>
        /// Set by begin-drag and drag events inside the rectangle and cleared only by OnEndDrag.
        /// While it is set, clicks are ignored.
        /// </summary>
        private bool WasDragging = false;

        List<iRenderTextureGUIDragListener> DragListeners;
        List<iRenderTextureGUIClickListener> ClickListeners;

        public void Initialize(Camera sourceCamera, Camera targetCamera, RectTransform sourceRectTransform, Action onClick = null)
        {
            DragListeners = new List<iRenderTextureGUIDragListener>();
            ClickListeners = new List<iRenderTextureGUIClickListener>();

            SourceCamera = sourceCamera;
            TargetCamera = targetCamera;
            SourceRectTransform = sourceRectTransform;
            OnDismissCallback = onClick;
        }

        public void AddDragListener(iRenderTextureGUIDragListener listener)
        {
            DragListeners.Add(listener);
        }

        public void RemoveDragListener(iRenderTextureGUIDragListener listener)
        {
            DragListeners.Remove(listener);
        }

        public void AddClickListener(iRenderTextureGUIClickListener listener)
        {
            ClickListeners.Add(listener);
        }

        public void RemoveClickListener(iRenderTextureGUIClickListener listener)
        {
            ClickListeners.Remove(listener);
        }

        /// <summary>
        /// After this, OnPointerClick only reports dismissal; the listener lists and the callback
        /// are kept.
        /// </summary>
        public void Shutdown()
        {
            SourceCamera = null;
            TargetCamera = null;
            SourceRectTransform = null;
        }

        public void OnBeginDrag(PointerEventData data)
        {
            Vector2 outScreenPos;
            // Drag events outside the rectangle are not forwarded. Listeners get the original
            // event data, not the converted position.
            if (GetScreenPositionFromRectTransform(SourceRectTransform, data.position, data.pressEventCamera, TargetCamera, out outScreenPos))
            {
                WasDragging = true;
                for (int i = 0; i < DragListeners.Count; ++i)
                {
                    DragListeners[i].OnBeginDrag(data);
                }
            }
        }

        public void OnDrag(PointerEventData data)
        {
            Vector2 outScreenPos;
            if (GetScreenPositionFromRectTransform(SourceRectTransform, data.position, data.pressEventCamera, TargetCamera, out outScreenPos))
            {
                WasDragging = true;
                for (int i = 0; i < DragListeners.Count; ++i)
                {
                    DragListeners[i].OnDrag(data);
                }
            }
        }

        public void OnEndDrag(PointerEventData data)
        {
            // Cleared before the bounds check, so ending a drag outside the rectangle still
            // re-enables clicks.
            WasDragging = false;
            Vector2 outScreenPos;
            if (GetScreenPositionFromRectTransform(SourceRectTransform, data.position, data.pressEventCamera, TargetCamera, out outScreenPos))
            {
                for (int i = 0; i < DragListeners.Count; ++i)
                {
                    DragListeners[i].OnEndDrag(data);
                }
            }
        }

        public void OnPointerClick(PointerEventData data)
        {
            if (WasDragging)
            {
                return;
            }

            // Without the cameras and the rectangle there is nothing to raycast, so the click
            // counts as a dismissal.
            if (SourceCamera == null || TargetCamera == null || SourceRectTransform == null)
            {
                if (OnDismissCallback != null)
                {
                    OnDismissCallback();
                }
                return;
            }
            else
            {

                Vector2 outScreenPos;
                if (GetScreenPositionFromRectTransform(SourceRectTransform, data.position, data.pressEventCamera, TargetCamera, out outScreenPos))
                {
                    // Translate data position
                    data.position = outScreenPos;

                    Ray ray = TargetCamera.ScreenPointToRay(outScreenPos);
                    // A hit collider's listener is called only if it was registered with
                    // AddClickListener; colliders without one are skipped.
                    int hitCount = Physics.RaycastNonAlloc(ray, HitBuffer);
                    for (int i = 0; i < hitCount; ++i)
                    {
                        iRenderTextureGUIClickListener clickListener = HitBuffer[i].collider.GetComponent<iRenderTextureGUIClickListener>();
                        if (clickListener != null && ClickListeners.Contains(clickListener))
                        {
                            clickListener.OnPointerClick(data);
                        }
                    }
                }
                else
                {
                    if (OnDismissCallback != null)
                    {
                        OnDismissCallback();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true only when the point falls inside the rectangle. Local coordinates are
        /// measured from the pivot, and adding half the size maps a centered-pivot rect onto 0..1.
        /// In a 400x200 rect, local (100, -50) gives (0.75, 0.25), which on a target camera
        /// rendering 1024x512 pixels becomes (768, 128).
        /// </summary>
        public bool GetScreenPositionFromRectTransform(RectTransform rect, Vector2 inputScreenPos, Camera inputCamera, Camera targetCamera, out Vector2 outputScreenPos)
        {
            // Set ScreenPos to default
            outputScreenPos = Vector2.one * -1;

            Vector2 localCoord;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, inputScreenPos, inputCamera, out localCoord))
            {
                // Normalize local coordinates
                Vector2 normalizedViewportPos = localCoord;

                normalizedViewportPos.x = (localCoord.x + (float)(0.5 * rect.rect.width)) / rect.rect.width;
                normalizedViewportPos.y = (localCoord.y + (float)(0.5 * rect.rect.height)) / rect.rect.height;

                // Get viewport coords
                outputScreenPos = targetCamera.ViewportToScreenPoint(normalizedViewportPos);

                // Outside the rectangle the converted position is still written before returning
                // false; only a failed conversion leaves the (-1, -1) default.
                if (normalizedViewportPos.x < 0 || normalizedViewportPos.x > 1 ||
                    normalizedViewportPos.y < 0 || normalizedViewportPos.y > 1)
                {
                    return false;
                }

                return true;
            }

            return false;
        }
    }
}
