/*
 * Imports employees from the uMan HR API into the local department and employee records. After a
 * connection test it fetches the employee list and, in cloud mode, keeps only employees whose
 * companyToken equals Logic.ClientId. Each employee's department is looked up by code in
 * Logic.AuxiliarTables and created if missing, then the employee is added or updated through
 * Logic.CrudService. Every add is mirrored in the AuxiliarTables lists, so later employees in the
 * same run find the new rows.
 */
using DataLayer;
using System;
using System.Data;
using System.Linq;
using System.Net.Mail;
using track.composition;
using track.infrastructure.reporting;
using System.Security.Cryptography;
using track.domain.Entities;
using System.Text.RegularExpressions;
using track.domain;
using track.infrastructure.integration;
using System.Net.Sockets;
using System.Net.Http;
using Serilog;
using Serilog.Events;
using track.infrastructure.logging;

namespace time.track
{
    internal partial class timetrackService
    {
        #region Att. Sheet
        private async void uManImportEmployees(string apiUrl, string login, string pass)
        {
            uManWS uManApi = new uManWS(apiUrl, login, pass);

            bool testConnection = await uManApi.TestConnection();
            if (testConnection)
            {
                DataTable dtAllEmployees = DbMethods.getAllEmployeesDetails(AppIdentifiers.idUsers.ToString(), true, false);

                var listEmployees = await uManApi.GetEmployees("", 180);
                // A null or empty list ends the import without touching any records.
                if (listEmployees == null || listEmployees.Count == 0)
                {
                    AppLog.Log.Debug((UseCloud == true ? ClientId : "") + " Error get employees from API");
                    return;
                }
                foreach (var employee in listEmployees)
                {
                    try
                    {
                        if (Logic.UseCloud)
                        {
                            if (employee.companyToken != Logic.ClientId)
                            {
                                continue;
                            }
                        }
                        // Departments match on Code only; a new one takes the HR description as
                        // its name and AppIdentifiers.idDepartment as its parent.
                        var department = Logic.AuxiliarTables.Departments.FirstOrDefault(x => x.Code == employee.departmentId);
                        if (department == null)
                        {

                            department = new DepartmentDto()
                            {
                                Code = employee.departmentId,
                                Name = employee.departmentDescription,
                                IdFather = AppIdentifiers.idDepartment
                            };

                            Logic.CrudService.Add(department);
                            Logic.AuxiliarTables.Departments.Add(department);
                        }
                        // Non-digits are stripped before parsing, e.g. E-0042 gives 0042 and
                        // number 42; an id with no digits, or one too large for int, makes
                        // int.Parse throw, which the catch below logs for that employee.
                        string cleanedId = Regex.Replace(employee.employeeId, @"[^\d]", "");
                        int number = int.Parse(cleanedId);
                        // A resignation date not after the admission date counts as none and gives
                        // the far-future end date instead.
                        DateTime exitDate = employee.resignationDate > employee.admissionDate ? employee.resignationDate : new DateTime(2100, 12, 31);
                        // An exit date of today still counts as enabled; the employee is disabled
                        // only from the following day.
                        bool enable = exitDate >= DateTime.Today;
                        // An existing record matches on the raw HR id, or on the parsed number when
                        // it has no HR id yet, and its number is then overwritten with the parsed one.
                        var employeeDto = Logic.AuxiliarTables.Employees.FirstOrDefault(x => x.RhEmployeeNumber == employee.employeeId || (x.Number == number && string.IsNullOrEmpty(x.RhEmployeeNumber)));
                        if (employeeDto == null)
                        {
                            employeeDto = new EmployeeDto()
                            {
                                Number = number,
                                RhEmployeeNumber = employee.employeeId,
                                Name = employee.name,
                                IdDepartment = department.IdDepartment,
                                JoinDateDecrypt = employee.admissionDate,
                                ExitDateDecrypt = exitDate,
                                CompanyNumber = employee.companyToken,
                                CompanyName = employee.companyToken,
                                Enable = enable
                            };

                            Logic.CrudService.Add(employeeDto);
                            Logic.AuxiliarTables.Employees.Add(employeeDto);
                        }
                        else
                        {
                            // The matched record is the cached object itself, so these assignments
                            // also change Logic.AuxiliarTables.Employees before Update writes
                            // them.
                            employeeDto.Number = number;
                            employeeDto.RhEmployeeNumber = employee.employeeId;
                            employeeDto.Name = employee.name;
                            employeeDto.IdDepartment = department.IdDepartment;
                            employeeDto.JoinDateDecrypt = employee.admissionDate;
                            employeeDto.ExitDateDecrypt = exitDate;
                            employeeDto.Enable = enable;
                            employeeDto.CompanyNumber = employee.companyToken;
                            employeeDto.CompanyName = employee.companyToken;
                            Logic.CrudService.Update(employeeDto);
                        }

                    }
                    catch (Exception e)
                    {
                        // Errors are caught per employee so one bad record does not stop the rest;
                        // the client id prefixes the message only in cloud mode.
                        AppLog.Log.Error((UseCloud == true ? ClientId : "") + " Error import employee " + employee.employeeId + " from uMan", e);
                    }
                }

            }
            else
            {
                AppLog.Log.Debug((UseCloud == true ? ClientId : "") + " Error connect to uMan API");
            }
        }
        #endregion
    }

}
