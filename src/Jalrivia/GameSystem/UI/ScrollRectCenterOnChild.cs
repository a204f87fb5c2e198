using System;
using System.Collections.Generic;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// Scroll rect that snaps to evenly spaced pages, keeps one toggle per page as page dots, and
	/// advances on a timer.
	/// </summary>
	public class ScrollRectCenterOnChild : ScrollRect
	{
		/// <summary>
		/// Reads and writes whichever axis Horizontal picked in Initialize.
		/// </summary>
		private float NormalizedPosition
		{
			get
			{
				if (Horizontal)
				{
					return horizontalNormalizedPosition;
				}
				return verticalNormalizedPosition;
			}
			set
			{
				if (Horizontal)
				{
					horizontalNormalizedPosition = value;
				}
				else
				{
					verticalNormalizedPosition = value;
				}
			}
		}
		
		[SerializeField]
		public List<Toggle> Toggles;

		public RectTransform ToggleParent;
		public Toggle TogglePrefab;
		
		public float ScrollDuration = 0.3f;
		public LeanTweenType EaseType = LeanTweenType.easeOutQuad;
		public bool AutoScroll = true;
		public float TimeBetweenAutoScroll = 3.5f;
		public float PostReleaseAutoScrollTime = 6f;

		/// <summary>
		/// While false, AnimateToPage and ForceToPage return without moving. AnimateToNextPage and
		/// AnimateToPreviousPage do not check it.
		/// </summary>
		public bool isAnimateNotInProgress = true;

		private List<float> pagePositions;
		private float activeAutoScrollTime;
		private int pageCount = 1;
		private int currentPage = 0;
		private bool pauseAutoScroll;
		private bool Horizontal = true;
		
		public Action<int> PageChanged;

		protected override void Awake()
		{
			base.Awake();
			pagePositions = new List<float>();
			// The list must exist before Initialize, which clears it and fills it again.
			Initialize();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Every re-enable snaps back to the first page without animating.
			ForceToPage(0);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}

		// Auto scroll feature
		private void Update()
		{
			if (pauseAutoScroll || !AutoScroll)
			{
				return;
			}

			// When the timer drops below zero, move one page and wrap from the last page to page
			// 0.
			if (activeAutoScrollTime < 0f)
			{
				if (currentPage == pageCount - 1)
				{
					currentPage = 0;
				}
				else
				{
					currentPage++;
				}

				activeAutoScrollTime = TimeBetweenAutoScroll;
				AnimateToPage(currentPage);
			}

			// Uses unscaled time, so auto scroll keeps running while Time.timeScale is zero.
			activeAutoScrollTime -= Time.unscaledDeltaTime;
		}
		
		// Cancels old Lerping to prevent fighting for position when starting a new drag
		public override void OnBeginDrag(PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			// Stops the running tween so it does not fight the finger.
			ClearCoroutine();
			pauseAutoScroll = true;
		}

		public override void OnDrag(PointerEventData eventData)
		{
			base.OnDrag(eventData);
			currentPage = FindCurrentPageIndex();
			UpdatePagination();
		}

		// Starts the process of moving to the nearest element in the scrollview
		public override void OnEndDrag(PointerEventData eventData)
		{
			base.OnEndDrag(eventData);
			ClearCoroutine();
			currentPage = FindCurrentPageIndex();
			MoveToClosestPage();
			pauseAutoScroll = false;
			// After a release the next auto step waits longer. With the defaults that is 3.5 + 6 =
			// 9.5 seconds.
			activeAutoScrollTime = TimeBetweenAutoScroll + PostReleaseAutoScrollTime;
		}

		// Animates the scroll towards the provided index over the time set
		// by the ScrollDuration property
		public void AnimateToPage(int index)
		{
			if (index < 0 || index >= pageCount || !isAnimateNotInProgress)
			{
				return;
			}

			ClearCoroutine();
			currentPage = index;
			MoveToClosestPage();
		}
		
		// Forces the scroll towards the provided index with no respect for time
		// or ease function
		public void ForceToPage(int index)
		{
			if (index < 0 || index >= pageCount || !isAnimateNotInProgress)
			{
				return;
			}

			ClearCoroutine();
			currentPage = index;
			float pos = pagePositions[currentPage];
			NormalizedPosition = pos;
		}

		// Used to progress to the next page
		public void AnimateToNextPage()
		{
			ClearCoroutine();
			currentPage++;
			if (currentPage > pageCount - 1)
			{
				currentPage = pageCount - 1;
			}
			MoveToClosestPage();
		}

		// Used to progress to the previous page
		public void AnimateToPreviousPage()
		{
			ClearCoroutine();
			currentPage--;
			if (currentPage < 0)
			{
				currentPage = 0;
			}
			MoveToClosestPage();
		}

		// Prepares the scroll rect for use
		// Sets up page positions and pagination
		public void Initialize(int itemCount = 0)
		{
			// Picks the axis once here. Changing horizontal later has no effect until Initialize
			// runs again.
			Horizontal = horizontal ? true : false;

			pagePositions.Clear();

			// An itemCount of 0 means count the children of content instead.
			if (itemCount == 0)
			{
				pageCount = content.childCount;
			}
			else
			{
				pageCount = itemCount;
			}

			if (pageCount > 1)
			{
				for (int i = 0; i < pageCount; i++)
				{
					// Spreads pages over 0..1. With 5 pages the positions are 0, 0.25, 0.5, 0.75
					// and 1.
					pagePositions.Add((float) i / (pageCount - 1));
				}
			}
			else if (pageCount == 1)
			{
				// With zero pages the list stays empty, and ForceToPage(0) returns early because 0
				// >= pageCount.
				pagePositions.Add(0f);
			}

			if (ToggleParent != null)
				ToggleParent.DestroyChildren();

			// Drops the destroyed toggles so SetupToggles can rebuild exactly one per page.
			Toggles.Clear();

			SetupToggles();
			ForceToPage(0);
		}

		// Updates the toggles show for pagination
		// Should be called via an action returned by the ScrollRect when the
		// content has been refreshed
		public void UpdatePagination()
		{
			if (pagePositions == null)
			{
				return;
			}

			if (pagePositions.Count > 0 && Toggles != null && Toggles.Count > 0)
			{
				for (int i = 0; i < Toggles.Count; i++)
				{
					Toggles[i].isOn = i == currentPage;
				}
			}

			if (PageChanged != null)
			{
				PageChanged(currentPage);
			}
		}

		// Animates the scroll rect to the position of the current page
		private void MoveToClosestPage(bool force = false)
		{
			if (pagePositions == null)
			{
				return;
			}

			float pos = pagePositions[currentPage];

			AnimateToPosition(pos);
		}

		// Utilizes LeanTween to animate the scroll rect towards the provided normalized content position, location may be in vertical or horizontal form
		private void AnimateToPosition(float targetPos)
		{
			// The tween is tied to gameObject so ClearCoroutine can cancel it. The dots only
			// update when the tween completes.
			LeanTween.value(gameObject, 
				value => NormalizedPosition = value,
				NormalizedPosition, 
				targetPos, 
				ScrollDuration)
				.setEase(EaseType)
				.setOnComplete(UpdatePagination);
		}

		// Cancels all LeanTween animations on the game object to free up other animations
		private void ClearCoroutine()
		{
			if (gameObject != null)
			{
				LeanTween.cancel(gameObject);
			}
		}

		// Instantiates a toggle for pagination per page in the content
		private void SetupToggles()
		{
			if (TogglePrefab == null || ToggleParent == null)
			{
				return;
			}

			for (int i = 0; i < pageCount; i++)
			{
				Toggle newToggle = Instantiate(TogglePrefab);
				newToggle.transform.SetParent(ToggleParent, false);
				Toggles.Add(newToggle);
			}
		}

		// Returns the index of the content that the scroll is currently centered on
		private int FindCurrentPageIndex()
		{
			if (pagePositions == null)
			{
				return 0;
			}

			int pageIndex = 0;
			float minDistance = float.MaxValue;
			// Find the item closest to the normalized position and set it as active
			for (int i = 0; i < pageCount; i++)
			{
				// Ties keep the lower index, because only a strictly smaller distance replaces it.
				float distance = Mathf.Abs(pagePositions[i] - NormalizedPosition);
				if (distance < minDistance)
				{
					pageIndex = i;
					minDistance = distance;
				}
			}
			return pageIndex;
		}
	}
}
