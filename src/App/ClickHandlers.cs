using System;
using EvtaVo;

namespace App
{
    /// <summary>
    /// Shared by every entry button and level tile of the Letters page.
    /// </summary>
    internal sealed class CaptureContext
    {
        public MainActivity Owner;
        public int Position;
    }

    internal sealed class ItemClickContext
    {
        public CaptureContext Context;
        public ItemRecord Item;

        public void OnPageSelected(object sender, EventArgs e)
        {
            _ = PageLoader.OpenItemAsync(Context.Owner, Item);
        }
    }

    /// <summary>
    /// A level tile and its caption: both play that level's scene of the selected item on the
    /// Image page.
    /// </summary>
    internal sealed class LevelClickHandler
    {
        public CaptureContext SharedContext;
        public int Level;

        public void OnLoadRequested(object sender, EventArgs e)
        {
            PlayLevel();
        }

        public void OnReloadRequested(object sender, EventArgs e)
        {
            PlayLevel();
        }

        async void PlayLevel()
        {
            MainActivity owner = SharedContext.Owner;
            try
            {
                await owner.OpenPageAsync(PageMode.Image, false);
                Guid id = PageLoader.CurrentSession.Id;
                ScriptPlayer player = await ScriptPlayer.StartAsync(id, "scripts/" + SharedContext.Position + "/" + Level + "?id=" + id);
                await player.RunAsync();
            }
            catch (Exception exception)
            {
                await PageLoader.ReportErrorAsync(owner, exception);
            }
        }
    }
}
