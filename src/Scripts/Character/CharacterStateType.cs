// What a cat state counts as: free (may be given work), at work (CatController.BeginWork), or playing.
public enum CharacterStateType
{
    Free,
    Work,
    Play,
}
