	// Interfaces
	internal interface IStateHandler {

		// Methods
		bool IsActive ();
		object GetValue ();
		void Reset ();
	}

	/// <summary>
	/// Callers obtain an IStateHandler here, then use its IsActive, GetValue and Reset methods.
	/// </summary>
	internal interface IStateProvider {

		// Methods
		IStateHandler GetState ();
	}

	internal interface ICallbackSink {

		// Methods
		void Notify ();
	}
