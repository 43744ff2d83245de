using System;
using System.Collections.Generic;

namespace CharacterCreator
{
    /// <summary>
    /// The chosen option index of each appearance part.
    /// </summary>
    [Serializable]
    public class SerializeableChosenOptions
    {
        public List<int> chosenOptions = new List<int>();
    }
}
