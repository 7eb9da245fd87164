/*
 * Saves, loads and deletes one Employee in the file Employee.dat in the application-data folder,
 * using DataContractSerializer. Serializer and delete failures are appended to a by-ref message,
 * while failures in opening the file propagate as exceptions.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Ixnezo
{
    internal class Serializer
    {
        private string mcFileName;
        /// <summary>
        /// This initializer runs before the constructor body, so the folder is known when the file
        /// name is built.
        /// </summary>
        private string mcPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

        public Serializer()
        {
            mcFileName = Path.Combine(mcPath, "Employee.dat");
        }

        public void SerializeEmployee(Employee pEmployee, ref string pErrorMessage)
        {
            using (Stream stream = File.Open(mcFileName, FileMode.Create))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(Employee));
                try
                {
                    serializer.WriteObject(stream, pEmployee);
                }
                catch (Exception ex)
                {
                    pErrorMessage += ex.Message;
                }
            }
        }

        /// <summary>
        /// No file sets the flag and returns null; a read failure leaves the flag false, appends
        /// the error and returns null. The as cast also yields null for data that is not an
        /// Employee.
        /// </summary>
        public Employee DeserializeEmployee(ref bool pEmployeeDoesNotExist, ref string pErrorMessage)
        {
            Employee DeSerializeObject = null;
            pEmployeeDoesNotExist = false;
            if (File.Exists(mcFileName))
            {
                using (Stream stream = File.Open(mcFileName, FileMode.Open))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(Employee));
                    try
                    {
                        DeSerializeObject = serializer.ReadObject(stream) as Employee;
                    }
                    catch (Exception ex)
                    {
                        pErrorMessage += ex.Message;
                    }
                }
            }
            else
            {
                pEmployeeDoesNotExist = true;
            }
            return DeSerializeObject;
        }

        public void Remove(ref string pErrorMessage)
        {
            if (File.Exists(mcFileName))
            {
                // FileShare.Delete lets File.Delete go ahead while this read handle is still open.
                using (Stream stream = File.Open(mcFileName, FileMode.Open, FileAccess.Read, FileShare.Delete))
                {
                    try
                    {
                        File.Delete(mcFileName);
                    }
                    catch (Exception ex)
                    {
                        pErrorMessage += ex.Message;
                    }
                }
            }
        }
    }
}
