/*
 * Starts a new player's game session and checks first-run setup: the main menu is the active
 * scene, the parsed data sheet and a version file reading "1" are written under the session's data
 * directory, every default character is unlocked, tickets start full and the tutorial is due. A
 * second session on the same directory must then reach the menu without logging the raw data sheet
 * message.
 */
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void A_new_player_starts_at_the_main_menu_and_a_second_start_reads_the_saved_sheet()
    {
        // Declared outside the first using block so the second session can open the directory the
        // first one wrote to.
        string dataDir;
        using (var game = GameSession.Start())
        {
            dataDir = game.DataDir;
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.True(File.Exists(Path.Combine(dataDir, "data", "datasheet_parsed.txt")));
            Assert.Equal("1", File.ReadAllText(Path.Combine(dataDir, "data", "datasheetVersion.txt")).Trim());
            var player = GameController.PlayerData;
            var defaults = GameController.DataSheet.Characters.GetUnlockedByDefault();
            Assert.NotEmpty(defaults);
            foreach (var character in defaults)
            {
                Assert.NotNull(player.CharacterUnlocks.GetCharacterById(character.identifier));
            }
            Assert.Equal(player.Experience.PlayerMaxTickets, (int)player.Currencies.currencyData.ticketAmount);
            Assert.True(TutorialManager.ShouldPlayTutorial);
            Assert.Contains(game.Log, l => l.Contains("Using raw datasheet"));
        }
        using (var game = GameSession.Start(dataDir))
        {
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // The missing log line shows the second start used the parsed sheet on disk instead of
            // parsing the raw one again.
            Assert.DoesNotContain(game.Log, l => l.Contains("Using raw datasheet"));
        }
    }
}
