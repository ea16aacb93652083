/*
 * Dialogue speaker with a name, a portrait as texture or sprite, a color, a position and a
 * transform; the lowercase name and transform match Unity Component members.
 */
using UnityEngine;

namespace NodeCanvas.DialogueTrees
{
    public interface IDialogueActor
    {
        string name { get; }
        Texture2D portrait { get; }
        Sprite portraitSprite { get; }
        Color dialogueColor { get; }
        Vector3 dialoguePosition { get; }
        Transform transform { get; }
    }
}
