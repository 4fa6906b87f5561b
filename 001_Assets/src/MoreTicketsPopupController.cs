/*
 * A popup whose back action closes it through OnClose.
 */
using UnityEngine;
using FENRIREX;

public sealed class MoreTicketsPopupController : PopupViewController {
  public override void Back () {
    OnClose();
  }
}
