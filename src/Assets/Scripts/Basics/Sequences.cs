using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour {

    // Public vars
    public Transform target; // Assigned in inspector

    void Start() {
        // Create a Sequence.
        // Inside a Sequence, you can append/prepend/insert/join Tweens
        // which will all be played in sequence when you then choose to play the Sequence itself.
        Sequence mySequence = DOTween.Sequence();
        // Duration() is read after the Append, Join and Append calls before it have run, so it
        // returns 2 seconds (1 for the move and rotate, then 1 for the scale). The X move
        // therefore spans the whole sequence. Four yoyo loops end back at the starting state.
        mySequence
            .Append(target
                .DOMoveY(2, 1) // <-- Tween targetting target.MoveY
                )
            .Join(
                target.DORotate(new Vector3(0, 135, 0), 1)
                ) // <-- Tween targetting target.Rotate to run alongside the previous one
            .Append(
                target.DOScaleY(0.2f, 1) // <-- Tween targetting target.ScaleY to run AFTER the other ones (it's following it in the chain, so it's appended after them)
                )
            .Insert( // <-- Tween targetting target.MoveX and placed on the sequence at 0 seconds (so that it will run along with the others)
                0, target.DOMoveX(4, mySequence.Duration()) // <-- By using mySequence.Duration() as duration, this tween will last as long as mySequence Duration()
                .SetRelative() // <- Sets this tween as relative
            )
            .SetLoops(4, LoopType.Yoyo);
    }
}
