/*
 * A Unity UI cell component that passes selection on to the TSTableView above it in the hierarchy.
 * Start wires its Button's click to SelectCell, which asks the parent for this cell's index,
 * stores it in CellIndex and tells the parent to select that index. Event-system selection instead
 * calls the parent's OnCellSelected directly. Its component references are looked up on first use
 * and then cached.
 */
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;
using UnityEngine.EventSystems;

namespace FENRIREX {
	[PropertyReferenceDrawer(PropertyReferenceDrawerAttribute.DisplayMode.FENRIREXMode)]
	public class TSTableViewCell : MonoBehaviour, ISelectHandler {

		[Header("Table View Cell")]
		public string cellIdentifier = string.Empty;

		public bool OnSelectEnabled = true;

		public int CellIndex { get; set; }
        public void OnSelect(BaseEventData eventData)
        {
			// OnSelectEnabled only mutes event-system selection; button clicks still reach
			// SelectCell through Start's listener.
			if (!OnSelectEnabled) {
				return;
			}
			// In edit mode, selecting the object in the Editor should not notify the table.
			if (Application.isEditor && !Application.isPlaying) {
				return;
			}
			// Forwards only when this cell's own GameObject is the one selected.
			if (eventData.selectedObject == this.gameObject) {
				ParentTableView.OnCellSelected (this);
			}
        }

        public void OnDeselect(BaseEventData eventData)
        {
			if (Application.isEditor && !Application.isPlaying) {
				return;
			}
        }
		public string CellIdentifier {
			get {
				if (!string.IsNullOrEmpty (cellIdentifier)) {
					return cellIdentifier;
				} else {
					return this.GetType ().ToString ();
				}
			}
		}

		bool isSelected;

		public bool Selected {
			get {
				return isSelected;
			}
			set {
				isSelected = value;
			}
		}

		RectTransform cellRectTransform;

		public RectTransform CellRectTransform {
			get {
				if (cellRectTransform == null) {
					cellRectTransform = this.GetComponent<RectTransform> ();
				}
				return cellRectTransform;
			}
		}


		Button button;

		public Button SelectionButton {
			get {
				if (button == null) {
					button = this.GetComponent<Button> ();
				}
				return button;
			}
		}

		TSTableView parentTableView;

		public TSTableView ParentTableView {
			get {
				// Searches upward once and caches; outside any TSTableView this stays null.
				if (parentTableView == null) {
					parentTableView = this.GetComponentInParent<TSTableView> ();
				}
				return parentTableView;
			}
		}


		public virtual void Start () {
			// Needs a Button on the same GameObject, or SelectionButton is null here.
			SelectionButton.onClick.AddListener (SelectCell);
		}

		internal void SelectCell () {
			// The index is fetched again from the parent on each click rather than trusting the
			// stored CellIndex.
			int index = ParentTableView.GetIndexForCell (this);
			CellIndex = index;
			ParentTableView.SelectCell (index);
		}

		public virtual void OnCellSelect () {

		}

		internal void DeselectCell () {
			int index = ParentTableView.GetIndexForCell (this);
			ParentTableView.DeselectCell (index);
		}

		public virtual void OnCellDeselect () {

		}
	}


}
