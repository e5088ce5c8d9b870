/*
 * Builds one pagination marker per carousel item and, each frame, highlights the marker at the
 * carousel's current index.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace Brararia.Games
{
	[RequireComponent(typeof(HorizontalLayoutGroup))]
	public class CarouselPagination : MonoBehaviour
	{
		public PaginationItem PaginationPrefab;
		public float Spacing;
		public GameCarousel Carousel;
		
		HorizontalLayoutGroup _layoutGroup;
		RectTransform 		  _rect;
		List<PaginationItem>  _items;
		
		/// <summary>
		/// -1 matches no index, so the first Update always applies a selection.
		/// </summary>
		int _currentIndex = -1;
		
		void Start()
		{
			_items = new List<PaginationItem>();
			_rect = transform.GetComponent<RectTransform>();
			_layoutGroup = transform.GetComponent<HorizontalLayoutGroup>();
			SetupItems();
		}
		
		void SetupItems()
		{
			int noOfItems = Carousel.GetItems().Count;
			// The prefab reference itself serves as the first marker, so only count minus one
			// copies are made.
			_items.Add(PaginationPrefab);
			for(int i = 1; i < noOfItems; i++) //prefab counts as first instance
			{
				GameObject instance = Instantiate(PaginationPrefab.gameObject);
				instance.transform.SetParent(transform);
				instance.transform.localScale = Vector3.one;
				_items.Add(instance.GetComponent<PaginationItem>());
			}
			// Widens the strip by item count plus gaps, e.g. width 20, five items and spacing 10
			// give 20*5 + 10*4 = 140.
			_rect.sizeDelta = new Vector2(_rect.sizeDelta.x * noOfItems + Spacing * (noOfItems - 1), _rect.sizeDelta.y);
			_layoutGroup.spacing = Spacing;
		}
		
		void Update()
		{
			int currentIndex = Carousel.GetCurrentIndex();
			if(currentIndex != _currentIndex)
			{
				for(int i = 0; i < _items.Count; i++)
				{
					if(i == currentIndex)
					{
						// Sound plays only when the index matches a marker; an out-of-range index
						// just deselects them all.
						Services.Audio.PlaySound(AudioTrigger.PopupOut, false);
						_items[i].Select();
					}
					else
					{
						_items[i].Deselect();
					}
				}
				_currentIndex = currentIndex;
			}
		}
	}
}
