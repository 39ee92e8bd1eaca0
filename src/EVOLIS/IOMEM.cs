using System;

namespace EVOLIS
{
    /// <summary>
    /// This class encloses all static functions embedded in the IOMEM.dll 
    /// library provided by the printer vendor.
    /// </summary>
    public static class IOMEM
    {
        /// <summary>
        /// This function tries to establish a connection with the printer specified by the printerName command argument.
        /// </summary>
        /// <param name="printerName">Name of the printer to connect to.</param>
        /// <returns> Returns a handle (not zero), if the connection was successful, or zero, if the connection could not be established.</returns>
        [System.Runtime.InteropServices.DllImport("iomem.dll", EntryPoint = "_OpenPebble@4", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern IntPtr OpenPebble([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]string printerName);

        /// <summary>
        /// Closes a connection opened with OpenPebble.
        /// </summary>
        /// <param name="printerHandle">Handle returned by OpenPebble.</param>
        [System.Runtime.InteropServices.DllImport("iomem.dll", EntryPoint = "_ClosePebble@4", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool ClosePebble(IntPtr printerHandle);

        /// <summary>
        /// Reads the answer of the printer into the given buffer.
        /// </summary>
        /// <param name="printerHandle">Handle returned by OpenPebble.</param>
        /// <param name="answer">Buffer receiving the answer.</param>
        /// <param name="bufferSize">Size of the buffer in bytes.</param>
        /// <param name="answerSize">Receives the size of the answer.</param>
        [System.Runtime.InteropServices.DllImport("iomem.dll", EntryPoint = "_ReadPebble@16", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool ReadPebble(IntPtr printerHandle, IntPtr answer, int bufferSize, ref uint answerSize);

        /// <summary>
        /// Writes an escape command to the printer.
        /// </summary>
        /// <param name="printerHandle">Handle returned by OpenPebble.</param>
        /// <param name="escapeCommand">The command to send.</param>
        /// <param name="commandLength">Length of the command.</param>
        [System.Runtime.InteropServices.DllImport("iomem.dll", EntryPoint = "_WritePebble@12", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool WritePebble(IntPtr printerHandle, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]string escapeCommand, int commandLength);

        /// <summary>
        /// Retrieves the version of the library.
        /// </summary>
        /// <param name="version">Buffer receiving the version.</param>
        [System.Runtime.InteropServices.DllImport("iomem.dll", EntryPoint = "_GetIomemVersion@4", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool GetIomemVersion(IntPtr version);

        /// <summary>
        /// Returns the current communication timeout.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("iomem.dll", EntryPoint = "_GetTimeout@0", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int GetTimeout();

        /// <summary>
        /// Sets the communication timeout.
        /// </summary>
        /// <param name="timeout">The timeout in milliseconds.</param>
        [System.Runtime.InteropServices.DllImport("iomem.dll", EntryPoint = "_SetTimeout@4", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool SetTimeout(int timeout);

        /// <summary>
        /// Retrieves the status of the printer.
        /// </summary>
        /// <param name="printerHandle">Handle returned by OpenPebble.</param>
        /// <param name="status">Receives the status.</param>
        [System.Runtime.InteropServices.DllImport("iomem.dll", EntryPoint = "_GetStatusEvo@8", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern bool GetStatusEvo(IntPtr printerHandle, ref uint status);

        /// <summary>
        /// These values are the documented return codes of send_command. ReturnOk is only the value
        /// "error" keeps when no step fails.
        /// </summary>
        private const int ReturnOk = 0;
        private const int ReturnCommunicationError = 1;
        private const int ReturnWriteError = 2;
        private const int ReturnReadError = 3;
        private const int ReturnMemoryError = 4;

        /// <summary>
        /// This function allows for an easy sending of a Evolis direct mode command to the printer, 
        /// without paying attention to allocating and deallocating memory in a safe fashion.
        /// </summary>
        /// <param name="printer">Name of the printer.</param>
        /// <param name="cmd">The direct mode command.</param>
        /// <returns>Returns 0 if successfull, 1 in case of a communication error, 2 in case the 
        /// command could not be written to the printer, 3 in case the answer of the printer 
        /// could not be read, 4 in case of a memory allocation error.</returns>
        public static int send_command(string printer, string cmd)
        {
            // The value stays 0 (ReturnOk) unless one of the write, read or allocation steps sets
            // a specific code. Only one code is ever reported.
            int error = ReturnOk;

            IntPtr printerHandle = IOMEM.OpenPebble(printer);
            // Nothing has been allocated or opened yet, so an early return here needs no cleanup.
            if (printerHandle == IntPtr.Zero)
                return ReturnCommunicationError;

            // The command is framed with an ESC (27) prefix and a carriage-return terminator. A
            // command "Rfv" becomes 5 characters: ESC, R, f, v, CR. That full length is passed to
            // WritePebble.
            string real_cmd = (char)27 + cmd + '\r';
            // The timeout is set through a static library call rather than on the handle. It must
            // precede the write and read so that both use 10000 ms.
            IOMEM.SetTimeout(10000);
            bool write = IOMEM.WritePebble(printerHandle, real_cmd, real_cmd.Length);
            if(!write) {
                error = ReturnWriteError;
            }
            else {
                IntPtr answer = System.Runtime.InteropServices.Marshal.AllocHGlobal(512);
                if(!answer.Equals(IntPtr.Zero)) {
                    uint answerSize = 0;
                    // The reply is read into a 512-byte buffer. Here only whether the read
                    // succeeded affects the result; the reply text and answerSize are not used.
                    bool read = IOMEM.ReadPebble(printerHandle, answer, 512, ref answerSize);
                    if(!read) {
                        error = ReturnReadError;
                    }

                    // The buffer is freed before the handle is closed, on both the read-success
                    // and read-failure paths.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(answer);
                }
                else {
                    error = ReturnMemoryError;
                }
            }

            // Every path that got a non-zero handle reaches this call exactly once, whether the
            // write, allocation or read failed or succeeded.
            IOMEM.ClosePebble(printerHandle);

            return error;
        }

        /// <summary>
        /// This function allows for an easy sending of a Evolis direct mode command to the printer, 
        /// without paying attention to allocating and deallocating memory in a safe fashion.
        /// </summary>
        /// <param name="printer">Name of the printer.</param>
        /// <param name="cmd">The direct mode command.</param>
        /// <returns>A string with the answer from the printer </returns>
        public static string get_printer_answer(string printer, string cmd)
        {
            // Every path assigns this before returning. The empty initial value is never returned
            // as it stands.
            string answer_str = "";

            IntPtr printerHandle = IOMEM.OpenPebble(printer);
            if (printerHandle == IntPtr.Zero) {
                // Error texts come back through the same string as printer replies. A caller tells
                // them apart only by comparing against "Communication Error", "WriteError",
                // "ReadError" and "MemoryError".
                answer_str = "Communication Error";
                return answer_str;
			}

            // The framing is the same as in send_command: ESC + cmd + CR. The length handed to
            // WritePebble counts both added characters.
            string real_cmd = (char)27 + cmd + '\r';
            // The 10000 ms timeout is set before the write so that both the write and the
            // following read use it.
            IOMEM.SetTimeout(10000);
            bool write = IOMEM.WritePebble(printerHandle, real_cmd, real_cmd.Length);
            if (!write) {
                answer_str = "WriteError";
            }
            else {
                IntPtr answer = System.Runtime.InteropServices.Marshal.AllocHGlobal(512);
                if (!answer.Equals(IntPtr.Zero)) {
                    uint answerSize = 0;
                    bool read = IOMEM.ReadPebble(printerHandle, answer, 512, ref answerSize);
                    if (!read) {
                        answer_str = "ReadError";
                    }
                    else {
                        // PtrToStringAnsi converts bytes up to the first null byte, and answerSize
                        // is not used here.
                        answer_str = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(answer);
                    }

                    // The buffer is released after PtrToStringAnsi has copied its contents into a
                    // managed string, so nothing refers to it afterwards.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(answer);
                }
                else {
                    answer_str = "MemoryError";
                }
            }

            // Every path past a successful OpenPebble ends here. The handle is therefore closed
            // whether the result is an answer or an error string.
            IOMEM.ClosePebble(printerHandle);

            return answer_str;
        }
    }
}
