namespace TestJava {

    // opredelitev verzije prevajalnika glede odziva ob napaki (zaustavitev java programa)
    public enum ExitOnError {
        /// <summary>
        /// Chooses whether the compiler stops the program on error.
        /// </summary>
        Yes = 0,
        No = 1
    }

    /// <summary>
    /// Sets how much compiler output is echoed.
    /// </summary>
    public enum Echo {
        On = 0,
        Off = 1,
        Limited = 2
    }

}
