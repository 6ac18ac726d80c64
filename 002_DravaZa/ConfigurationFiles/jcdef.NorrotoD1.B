<?xml version="1.0" encoding="utf-8"?>
<Definitions>
  <ReleaseName>NorrotoD1.1</ReleaseName>
  <Groups>
    <Group name="Settings">
      <Group name="General">
        <EditInfo item="spD1_UnitName"/>
        <EditInfo item="apD1_CalIntervalHours"/>
        <EditInfo item="apD1_OpacityAlarmSP"/>
      </Group>
    </Group>
  </Groups>
</Definitions>
