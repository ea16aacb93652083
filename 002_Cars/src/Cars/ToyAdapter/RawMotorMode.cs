namespace Cars.ToyAdapter
{
	/**
     * Available direction modes for the raw motor control commands.
	 */
	public enum RawMotorMode {
		/// <summary>
		/// Stop is value 0, so a default-initialized mode field means Stop.
		/// </summary>
		Stop,    /**< Stop */
		Forward, /**< Forward */
		Reverse  /**< Reverse */
	}
	
}
