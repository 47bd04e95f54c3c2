/*
 * Holds CDU screen state as one unmanaged value: three inline 1008-entry buffers, then eighteen
 * flags and one integer.
 */
namespace FenviRex.FSUIPC
{
    internal unsafe struct IFlyCDUData
    {
        /// <summary>
        /// Fixed buffers are stored inline, which requires the unsafe struct; all three share one
        /// 1008-entry length.
        /// </summary>
        private fixed char CDUData[1008];
        private fixed bool LSKSmall[1008];
        private fixed int LSKColor[1008];
        /// <summary>
        /// Six flag kinds, each repeated with suffixes 1 to 3.
        /// </summary>
        public bool CDU_CAN_DISPLAY_1;
        public bool CDU_CAN_DISPLAY_2;
        public bool CDU_CAN_DISPLAY_3;
        public bool CDU_MSG_Status_1;
        public bool CDU_MSG_Status_2;
        public bool CDU_MSG_Status_3;
        public bool CDU_EXEC_Status_1;
        public bool CDU_EXEC_Status_2;
        public bool CDU_EXEC_Status_3;
        public bool CDU_OFST_Status_1;
        public bool CDU_OFST_Status_2;
        public bool CDU_OFST_Status_3;
        public bool CDU_FAIL_Status_1;
        public bool CDU_FAIL_Status_2;
        public bool CDU_FAIL_Status_3;
        public bool CDU_DSPY_Status_1;
        public bool CDU_DSPY_Status_2;
        public bool CDU_DSPY_Status_3;
        public int iFly744_STATE;
    }
}
