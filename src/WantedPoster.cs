/*
 * Generate shows, for each part p, only the option whose index equals chosenOptions[p]: {0, 1}
 * shows option 0 of the first part and option 1 of the second.
 */
using System;
using CharacterCreator;
using UnityEngine;

public class WantedPoster : MonoBehaviour
{
    [SerializeField] Part[] parts;

    public void Generate(SerializeableChosenOptions appearance)
    {
        for (int p = 0; p < parts.Length; p++)
            for (int o = 0; o < parts[p].options.Length; o++)
                parts[p].options[o].SetActive(o == appearance.chosenOptions[p]);
    }

    [Serializable]
    public class Part
    {
        public GameObject[] options;
    }
}
