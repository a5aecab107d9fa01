/*
 * Asset holding a list of farm animal definitions.
 */
using UnityEngine;

public class FarmAnimalsList : ScriptableObject {
    public FarmAnimal[] animals;
}
