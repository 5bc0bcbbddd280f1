/// <summary>
/// Sheep status, displayed emotion and AI behaviour states.
/// </summary>
public enum SheepStatusType {Default, Ready, Old, Sick, Ghost, Max}

public enum EmoState {none, sleep, happy, hunger, sad, milk}

public enum AiState {idle, walk, feed, sleep}
