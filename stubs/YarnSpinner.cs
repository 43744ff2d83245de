// Plain stand-in for Yarn Spinner's runner (Yarn.Unity): keeps and prints the started node; the dialogue itself is not here.
using System;
using UnityEngine;

namespace Yarn.Unity
{
    public class DialogueRunner : MonoBehaviour
    {
        public string CurrentNodeName { get; private set; }
        public void StartDialogue(string startNode) => Console.WriteLine("Dialogue: " + (CurrentNodeName = startNode));
    }
}
