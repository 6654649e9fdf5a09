/*
 * Turns a flat list of dose events into one statistics record per medication id. Each record holds
 * the dose count, highest and lowest dose, total and average amount, and the number of distinct
 * days with a dose. Events are first grouped by MedicationId in a dictionary, and each group is
 * then scanned once. Before each record is added, its medication document is fetched from the
 * repository located through IoCRegistry. Records come out in the dictionary's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Model.DataVis
{
    public class InsulinDoseData
    {
        public IdmMedication Medication { get; set; }

        public double TotalDoses { get; set; }

        public IDoseEvent HighestDose { get; set; }

        public IDoseEvent LowestDose { get; set; }

        public double TotalDoseAmount { get; set; }

        public double AverageDosage { get; set; }

        public double NbrOfDaysDoseGiven { get; set; }

        public string MedicationId => Medication == null ? "" : Medication.Id;

        public static async Task<List<InsulinDoseData>> CalculateStatsData(IList<IDoseEvent> rawInsulinDoses)
        {
            List<InsulinDoseData> dosesByMed = new List<InsulinDoseData>();
            if (rawInsulinDoses != null)
            {
                // Located whenever the input is non-null, even when the list is empty and no
                // records result.
                IRepositoryService repo = IoCRegistry.Locate<IRepositoryService>(true);

                Dictionary<string, List<IDoseEvent>> groupedByMedicationId = new Dictionary<string, List<IDoseEvent>>();

                foreach (var dose in rawInsulinDoses)
                {
                    List<IDoseEvent> listOfDoses;
                    // Dictionary rejects null keys, so a dose with a null MedicationId throws
                    // here.
                    if (groupedByMedicationId.ContainsKey(dose.MedicationId))
                    {
                        listOfDoses = groupedByMedicationId[dose.MedicationId];
                    }
                    else
                    {
                        listOfDoses = new List<IDoseEvent>();
                        groupedByMedicationId.Add(dose.MedicationId, listOfDoses);
                    }

                    listOfDoses.Add(dose);
                }


                foreach (var kvp in groupedByMedicationId)
                {
                    List<IDoseEvent> doseEventsForThisMed = kvp.Value;
                    List<string>
                        datesDoseGiven = new List<string>(); // Used for calculating the NbrOfDaysDoseGiven variable

                    // TotalDoses counts every event, including those with a null Dosage that the
                    // loop below skips.
                    InsulinDoseData doseData = new InsulinDoseData
                    {
                        TotalDoses = doseEventsForThisMed.Count,
                        AverageDosage = 0,
                        TotalDoseAmount = 0,
                        NbrOfDaysDoseGiven = 0
                    };

                    foreach (var doseEvent in doseEventsForThisMed)
                    {
                        if (doseEvent.Dosage != null)
                        {
                            // Strict comparisons keep the first event on ties, for both highest
                            // and lowest.
                            if (doseData.HighestDose == null || doseEvent.Dosage.Value > doseData.HighestDose.Dosage.Value)
                            {
                                doseData.HighestDose = doseEvent;
                            }

                            if (doseData.LowestDose == null || doseEvent.Dosage.Value < doseData.LowestDose.Dosage.Value)
                            {
                                doseData.LowestDose = doseEvent;
                            }

                            // Days are keyed by the timestamp formatted as yyyy-MM-dd, so doses at
                            // 08:00 and 20:00 on one date add 1. A null TimeStamp throws at Value.
                            if (!datesDoseGiven.Contains(doseEvent.TimeStamp.Value.ToString("yyyy-MM-dd")))
                            {
                                doseData.NbrOfDaysDoseGiven += 1;
                                datesDoseGiven.Add(doseEvent.TimeStamp.Value.ToString("yyyy-MM-dd"));
                            }

                            doseData.TotalDoseAmount += (double)doseEvent.Dosage.Value;
                        }
                    }

                    // Divides by all events, not only those with a Dosage, so doses 4 and 6 plus
                    // one null give 10 / 3 ≈ 3.33. Each group holds at least one event, so the
                    // divisor is never zero.
                    doseData.AverageDosage = doseData.TotalDoseAmount / doseEventsForThisMed.Count;

                    // Awaited once per medication in turn, so the lookups run one after another.
                    doseData.Medication = await repo.GetAsync<IdmMedication>(kvp.Key);

                    dosesByMed.Add(doseData);
                }
            }

            return dosesByMed;
        }
    }
}
