/*
 * Shows content in the modal panel. The content moves under popUpTransform, a null message and a
 * missing no handler hide their parts, and a custom action passes its value through. The dismiss
 * callback runs only when the hide animation finishes one step later.
 */
using UnityEngine;
using Xunit;

public class DialogTests : GameTest
{
    [Fact]
    public void ADialogShowsItsPartsAndDismissRunsTheCallbackWhenTheHideAnimationEnds()
    {
        var menu = Boot();
        var modal = ModalPanel.instance;
        var content = menu.freeGiftPopUpTransform;
        ModalPanel dismissed = null;
        int custom = 0;

        // The yes handler dismisses with a callback, and the custom handler records the value it
        // receives.
        modal.Show(content, "Title", null, panel => panel.Dismiss(p => dismissed = p), null, (panel, value) => custom = value);
        Assert.True(content.gameObject.activeSelf);
        Assert.Equal(modal.popUpTransform, content.parent);
        Assert.Equal("Title", modal.titleText.text);
        Assert.False(modal.messageText.gameObject.activeSelf);
        Assert.False(modal.noButton.gameObject.activeSelf);

        modal.OnCustomAction(3);
        Assert.Equal(3, custom);

        Scenes.Tap(modal.yesButton);
        Assert.False(content.gameObject.activeSelf);
        // The content is hidden at once, but the callback waits for the next step.
        Assert.Null(dismissed);
        Engine.Step();
        Assert.Same(modal, dismissed);
        Assert.False(modal.panelGameObject.activeSelf);
    }
}
