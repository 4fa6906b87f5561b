/*
 * Singleton component that refills play tickets on a timer while the player is below the ticket
 * cap, driven by the ticket_timed_refresh cooldown in player data. A single coroutine first waits
 * for the data sheet and player data. It then polls: while the player is at the cap it keeps
 * resetting the cooldown start to now, and once the player is below the cap and the cooldown runs
 * out, it grants tickets and sends the wallet event for Reason_AutomaticTicketRefill. The
 * coroutine is restarted on Start and whenever the app regains focus.
 */
using System.Collections;
using SpilGames.Unity.Helpers.GameData;
using UnityEngine;
using TimeSpan = System.TimeSpan;

public class TicketRefresher : Singleton<TicketRefresher> {
    public static readonly string C_ticket_timed_refresh = "ticket_timed_refresh";

	private Coroutine ticketRefreshCheckRoutine;

    private ParsedDataSheet DataSheet {
        get { return GameController.DataSheet; }
    }

    private PlayerData PlayerData {
        get { return GameController.PlayerData; }
    }

    // ======================================

    private void Start() {
        StartTicketRefreshCheck();
    }

    /// <summary>
    /// Stops any running check before starting a new one, so focus changes never leave two loops
    /// granting tickets at once.
    /// </summary>
    private void StartTicketRefreshCheck() {
		if (ticketRefreshCheckRoutine != null) {
			StopCoroutine(ticketRefreshCheckRoutine);
		}
		ticketRefreshCheckRoutine = StartCoroutine(TicketRefreshCheckRoutine());
    }

    private IEnumerator TicketRefreshCheckRoutine() {
        /* offset by 0.1 secs to avoid players having their remaining time annoyingly flicker when loading the game */
        while (DataSheet == null || PlayerData == null) {
            yield return null;
        }
        
        yield return CoroutineUtil.WaitForSeconds( 0.1f );
        
        TimeSpan ticketRefreshInterval = DataSheet.CooldownTimes.GetTimeById(C_ticket_timed_refresh);
        // A zero or negative interval would make the catch-up loop below run forever, so it is
        // raised to one second.
        if (ticketRefreshInterval.TotalSeconds <= 0) {
            ticketRefreshInterval = new TimeSpan(0, 0, 1);
        }

        while (true) {
            while (PlayerData.Currencies.HasEnoughTicketsForValue(PlayerData.Experience.PlayerMaxTickets)) {
                PlayerData.CooldownTimes.SetCooldownUtcNow(C_ticket_timed_refresh);
                yield return CoroutineUtil.WaitForSecondsRealtime(1.0f);
            }

            int cooldownTimeLeft = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(C_ticket_timed_refresh);

            if (cooldownTimeLeft <= 0) {
                PlayerData.CooldownTimes.SetCooldownUtcNow(C_ticket_timed_refresh);
                
                int ticketsToReceive = 1; // give player at least 1 ticket
                // Grants one ticket, plus one more for each full or partial interval by which the
                // cooldown is overdue. For example, 1300 s overdue with a 600 s interval gives 4
                // tickets.
                while ( cooldownTimeLeft < 0 ) {
                    cooldownTimeLeft += (int)ticketRefreshInterval.TotalSeconds;
                    ticketsToReceive ++;
                    yield return null;
                }

                PlayerData.Currencies.AddTickets( ticketsToReceive, SpilWalletUtil.Reason_AutomaticTicketRefill, string.Empty, true, true );
                SpilWalletUtil.SendWalletEvent( SpilWalletUtil.Reason_AutomaticTicketRefill );
            }
            yield return CoroutineUtil.WaitForSecondsRealtime(0.5f);
        }
    }

    void OnApplicationFocus(bool isFocused) {
        if (!isFocused) {
            return;
        } 
        StartTicketRefreshCheck();
    }

    public string GetRefreshTimeLeft() {
        int timeLeft = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown( C_ticket_timed_refresh );
        return TimeToStringUtil.SecondsToStringMMSS( timeLeft );
    }

    // ======================================
}
