namespace ScrewTurn {
	public enum AnimationSpeed {
		NoAnimation = 0,
		High = 1,
		Medium = 2,
		Low = 3
	}

	public enum HotTrackStyle {
		Both = 0,
		LinesOnly = 1,
		FillingOnly = 2,
		None = 3
	}
}
