#!/usr/bin/env bash
# Example: prints a config whose panel on COM3 has a timer window every day, from a minute from
# now to two minutes from now, so it shows CLOSED at the first and OPEN again at the second.
read -r fh fm <<< "$(date -d '+1 min' '+%-H %-M')"
read -r th tm <<< "$(date -d '+2 min' '+%-H %-M')"
for day in 0 1 2 3 4 5 6; do
  days+="${days:+, }{\"IsActive\": true, \"DayOfWeek\": $day, \"FromHours\": $fh, \"FromMinutes\": $fm, \"ToHours\": $th, \"ToMinutes\": $tm}"
done
cat <<JSON
{
  "PanelConfigs": [
    {
      "Name": "North entrance", "ComPort": 3, "Address": 1,
      "ParkingZoneId": "11111111-1111-1111-1111-111111111111",
      "DisplayBehavior": 0, "FullThreshold": 90, "FullThresholdUnit": 0,
      "PanelStatus": 2, "PanelTimerSettings": [$days]
    }
  ]
}
JSON
